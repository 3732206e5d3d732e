/*
 * Takes its view model through the constructor and makes it the binding context for the XAML
 * bindings.
 */
namespace NordaVo.Views;

using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;
using NordaVo.ViewModel.Incentives;
using SkiaSharp;
using SkiaSharp.Views.Maui;

public partial class IncentiveDashboardPage
{
    public IncentiveDashboardPage(IncentiveDashboardViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
    
}
