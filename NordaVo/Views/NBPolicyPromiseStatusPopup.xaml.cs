namespace NordaVo.Views;

/// <summary>
/// The status of a policy promise order.
/// </summary>
public partial class NBPolicyPromiseStatusPopup : PopupBaseView
{
    public NBPolicyPromiseStatusPopup()
    {
        InitializeComponent();
    }
}
