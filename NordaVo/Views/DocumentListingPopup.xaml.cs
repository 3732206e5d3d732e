namespace NordaVo.Views;

/// <summary>
/// The popup that lists documents to open.
/// </summary>
public partial class DocumentListingPopup : PopupBaseView
{
    public DocumentListingPopup()
    {
        InitializeComponent();
    }
}
