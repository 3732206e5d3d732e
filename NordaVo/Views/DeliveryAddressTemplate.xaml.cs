/*
 * Passes a tapped option row's label text and the bound address's mailing option id to the parent
 * view's mailing preferences view model.
 */
using NordaVo.ViewModels;
using NordaVo.Models;

namespace NordaVo.Views;

public partial class DeliveryAddressTemplate : ContentView
{
    // Constructor
    public DeliveryAddressTemplate()
    {
        InitializeComponent();
    }

    private async void OnProductOptionTapped(object sender, EventArgs e)
    {
        if (this.BindingContext is DeliveryAddressDetails deliveryAddressDetails)
        {
            // Does nothing unless both binding contexts have the expected types.
            if (((VisualElement)Parent).BindingContext is MailingPreferencesViewModel mailingPreferencesViewModel)
            {
                // Requires the sender to be a StackLayout whose third child is a Label.
                await mailingPreferencesViewModel.UpdateAddressPreferences(((Label)((StackLayout)sender).Children[2]).Text, deliveryAddressDetails.MailingOptionId);
            }
        }
    }
}
