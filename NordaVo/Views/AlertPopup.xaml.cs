namespace NordaVo.Views;

/// <summary>
/// The popup that shows the view model's alert: AlertTitle and AlertMessage, over every page.
/// </summary>
public partial class AlertPopup : PopupBaseView
{
    public AlertPopup()
    {
        InitializeComponent();
    }
}
