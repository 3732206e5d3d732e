namespace NordaVo.Views;

/// <summary>
/// The change password page of the preferences.
/// </summary>
public partial class ChangePasswordView : LoggedInBaseView
{
    public ChangePasswordView()
    {
        InitializeComponent();
    }
}
