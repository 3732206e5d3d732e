namespace NordaVo.Views;

/// <summary>
/// The alerts of one new business notification category, each with its text and email switches.
/// </summary>
public partial class NewBusinessNotificationList : ContentView
{
    public NewBusinessNotificationList()
    {
        InitializeComponent();
    }

    public event EventHandler<Models.NotificationItem> SMSSwitchToggled;

    public event EventHandler<Models.NotificationItem> EmailSwitchToggled;

    private void OnSMSToggled(object sender, ToggledEventArgs e) => SMSSwitchToggled?.Invoke(this, (sender as BindableObject)?.BindingContext as Models.NotificationItem);

    private void OnEmailToggled(object sender, ToggledEventArgs e) => EmailSwitchToggled?.Invoke(this, (sender as BindableObject)?.BindingContext as Models.NotificationItem);
}
