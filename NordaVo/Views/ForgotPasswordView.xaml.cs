namespace NordaVo.Views;

/// <summary>
/// The forgotten password page: the user name and email, then the passcode, then the new password.
/// </summary>
public partial class ForgotPasswordView : BaseView
{
    public ForgotPasswordView()
    {
        InitializeComponent();
    }
}
