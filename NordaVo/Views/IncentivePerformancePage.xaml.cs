/*
 * Page code-behind that binds to an injected performance view model, plus a small holder of two
 * optional integer bounds.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using NordaVo.Utility;
using NordaVo.ViewModel.Incentives;

namespace NordaVo.Views;

public partial class IncentivePerformancePage
{
    
    public IncentivePerformancePage(IncentivePerformanceViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    
}

/// <summary>
/// Either bound may be null.
/// </summary>
public class AssetsMetric
{
    public int? LowerRange { get; set; }
    public int? UpperRange { get; set; }
}
