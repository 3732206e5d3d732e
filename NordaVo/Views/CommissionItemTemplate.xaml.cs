/*
 * Code-behind for an item template whose tap handler shows or hides a separator and details
 * section together, swapping a plus or minus icon.
 */
using System;
using NordaVo.Models;

namespace NordaVo.Views;

public partial class CommissionItemTemplate
{
    public CommissionItemTemplate()
    {
        InitializeComponent();
    }

    private void OnExpandCollapseTapped(object sender, EventArgs e)
    {
        // Each is flipped separately, so they stay in step only if both start with the same
        // visibility.
        seprator.IsVisible = !seprator.IsVisible;
        detailsLayout.IsVisible = !detailsLayout.IsVisible;

        // Change the icon based on the state
        expandCollapseIcon.Source = detailsLayout.IsVisible ? "minus_icon.png" : "plus_icon.png";
    }
}
