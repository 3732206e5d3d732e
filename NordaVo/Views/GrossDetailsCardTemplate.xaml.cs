/*
 * Code-behind for a card view whose tap handler shows or hides a details grid and swaps the icon
 * to match.
 */
namespace NordaVo.Views;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GrossDetailsCardTemplate : ContentView
{
    public GrossDetailsCardTemplate()
    {
        InitializeComponent();
    }

    private void OnExpandCollapseTapped(object sender, EventArgs e)
    {
        detailsGrid.IsVisible = !detailsGrid.IsVisible;
        // Read after the toggle, so minus shows while details are open.
        expandCollapseImage.Source = detailsGrid.IsVisible ? "minus_icon.png" : "plus_icon.png";
    }
}
