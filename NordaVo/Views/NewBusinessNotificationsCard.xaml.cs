/*
 * Code-behind for a card that shows or hides its details and passes SMS and email switch changes
 * from a notification list to the view model's mandatory opt-in check.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class NewBusinessNotificationsCard : ContentView
{
	public NewBusinessNotificationsCard()
	{
		InitializeComponent();
	}

    private void OnExpandCollapseTapped(object sender, EventArgs e)
    {
        detailsGrid.IsVisible = !detailsGrid.IsVisible;
        // Icon follows the new visibility: minus when details show, plus when hidden.
        expandCollapseIcon.Source = detailsGrid.IsVisible ? "minus_icon.png" : "plus_icon.png";
    }
    private void OnSMSSwitchToggled(object sender, Models.NotificationItem e)
    {
        OnSwitchToggled(sender, e);
    }

    private void OnEmailSwitchToggled(object sender, Models.NotificationItem e)
    {
        OnSwitchToggled(sender, e, isEmailOption: true);
    }

    private void OnSwitchToggled(object sender, Models.NotificationItem notification, bool isEmailOption = false)
    {
        // Silently does nothing unless this card is bound to a PreferencesViewModel and the sender
        // list to a NotificationCategory.
        if (BindingContext is PreferencesViewModel viewModel)
        {
            if (sender is NewBusinessNotificationList list && list.BindingContext is Models.NotificationCategory category)
            {
                viewModel.CheckForMandatoryOptIn(notification, category.NotificationTypeId, isEmailOption);
            }
        }
    }
}
