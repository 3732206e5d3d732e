using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// A web form of the portal: the quick quote or the e-application.
/// </summary>
public partial class WebFormsView : LoggedInBaseView
{
    public WebFormsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        GoBackWithin(webView);
    }
}
