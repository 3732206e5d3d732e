namespace NordaVo.Views;

/// <summary>
/// The popup that says the account has no agent profile.
/// </summary>
public partial class AgentErrorPopup : PopupBaseView
{
    public AgentErrorPopup()
    {
        InitializeComponent();
    }
}
