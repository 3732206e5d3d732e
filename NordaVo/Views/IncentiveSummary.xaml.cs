/*
 * Takes the dashboard view model through its constructor and uses it as the binding context.
 */
namespace NordaVo.Views;

using Microsoft.Maui.Controls;
using NordaVo.ViewModel.Incentives;

public partial class IncentiveSummary
{
    public IncentiveSummary(IncentiveDashboardViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    
}
