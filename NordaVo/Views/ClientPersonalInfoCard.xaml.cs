/*
 * A card view that shows or hides its details grid and hands taps on detail links, with the tapped
 * item, to the client details view model's command.
 */
using Microsoft.Maui.Controls;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;
using System;

namespace NordaVo.Views
{
    public partial class ClientPersonalInfoCard : ContentView
    {
        public ClientPersonalInfoCard()
        {
            InitializeComponent();
        }
        void OnExpandCollapseClicked(object sender, EventArgs e)
        {
            detailsGrid.IsVisible = !detailsGrid.IsVisible;
            // The icon is rotated 180 degrees while details are shown and back to 0 when hidden.
            imageExpandCollapse.Rotation = (detailsGrid.IsVisible) ? 180 : 0;
        }

        void OnClientDetailItemLinkTapped(object sender, EventArgs e)
        {
            // Taps are ignored unless the sender is a CustomButton bound to a KeyValueItem and the
            // card's BindingContext is a ClientDetailsViewModel.
            if (sender is CustomButton button && button.BindingContext is KeyValueItem keyValueItem)
            {
                if (BindingContext is ClientDetailsViewModel viewModel)
                {
                    viewModel.ClientDetailLinkCommand.Execute(keyValueItem);
                }
            }
        }
    }
}
