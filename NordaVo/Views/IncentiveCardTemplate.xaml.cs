/*
 * Code-behind for a card that shows one incentive: it recolors a percentage label as its text
 * changes and sends a details tap, with the card's incentive, to the parent's view model.
 */
using Microsoft.Maui.Controls.Xaml;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncentiveCardTemplate : ContentView
    {
        public IncentiveCardTemplate()
        {
            InitializeComponent();
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (sender is not Label lblValue)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(lblValue.Text))
            {
                return;
            }

            // The " %" suffix is removed before parsing, so "85 %" becomes 85 and gets #E07424,
            // and "100 %" gets #3D9B35. Text that does not parse, or values of 70 or less, keep
            // the current color.
            if (double.TryParse(lblValue.Text.Replace(" %", ""), out double progress) && progress > 70)
            {
                lblValue.TextColor = Color.FromArgb(progress >= 100 ? "#3D9B35" : "#E07424");
            }
        }

        private async void OnViewDetailsTapped(object sender, EventArgs e)
        {
            if (BindingContext is not IncentiveInfo incentiveInfo)
            {
                return;
            }

            // The tap only does something when the card's direct parent is bound to an
            // IncentivesViewModel.
            if (Parent.BindingContext is IncentivesViewModel viewModel)
            {
                await viewModel.ViewIncentiveDetails(incentiveInfo);
            }
        }
    }
}
