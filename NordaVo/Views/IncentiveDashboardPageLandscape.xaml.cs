/*
 * Creates its own dashboard view model instead of receiving one, then makes it the binding
 * context.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using NordaVo.ViewModel.Incentives;

namespace NordaVo.Views;

public partial class IncentiveDashboardPageLandscape
{
    public IncentiveDashboardPageLandscape()
    {
        InitializeComponent();
        BindingContext = new IncentiveDashboardViewModel();
    }
}
