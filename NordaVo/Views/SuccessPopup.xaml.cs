namespace NordaVo.Views;

/// <summary>
/// The popup that says a request succeeded.
/// </summary>
public partial class SuccessPopup : PopupBaseView
{
    public SuccessPopup()
    {
        InitializeComponent();
    }
}
