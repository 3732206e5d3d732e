namespace NordaVo.Views;

/// <summary>
/// The disclosures popup of the sign-in page.
/// </summary>
public partial class DisclosuresPopup : PopupBaseView
{
    public DisclosuresPopup()
    {
        InitializeComponent();
    }
}
