namespace NordaVo.Views;

/// <summary>
/// The forgotten user name page: the agent's last name and email; the user name is emailed.
/// </summary>
public partial class ForgotUserNameView : BaseView
{
    public ForgotUserNameView()
    {
        InitializeComponent();
    }
}
