namespace NordaVo.Views;

/// <summary>
/// The result of unlocking or resending the e-delivery envelope of a policy.
/// </summary>
public partial class UnlockResendPopup : PopupBaseView
{
    public UnlockResendPopup()
    {
        InitializeComponent();
    }
}
