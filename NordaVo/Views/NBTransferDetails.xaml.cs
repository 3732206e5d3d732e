/*
 * Code-behind for a view whose tap handler toggles the transfer list, swaps the expand/collapse
 * icon and logs expansion through the bound view model; taps do nothing unless that context is a
 * NewBusinessPolicyDetailsViewModel.
 */
using System;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;

namespace NordaVo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NBTransferDetails : ContentView
	{
		public NBTransferDetails()
		{
			InitializeComponent();
		}

		private void OnExpandCollapseTapped(object sender, EventArgs e)
        {
            if (this.BindingContext is NewBusinessPolicyDetailsViewModel viewModel)
            {
                // Taps are ignored while cards load, so the list cannot toggle mid-load.
                if (viewModel.IsCardsLoading)
                {
                    return;
                }

                this.transferList.IsVisible = !this.transferList.IsVisible;
                // The icon follows the new state: once shown, the list offers collapse.png.
                this.expandCollapseIcon.Source = this.transferList.IsVisible ? "collapse.png" : "expand.png";
                // Only expanding is logged; collapsing records nothing.
                if (this.transferList.IsVisible)
                {
                    viewModel.UserActivityLogHandler.LogUserActivity(ULAConstant.ActivityIDType.InFormSectionExpanded, "Transfers");
                }
            }            
        }
	}
}
