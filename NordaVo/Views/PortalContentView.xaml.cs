/*
 * Shows a portal section. Once the web view loads a page, the page's HTML is read back through
 * script and handed to the view model, which builds the section menu from it. Tapping a menu entry
 * that is a link asks the view model to show that page and reveals the web view.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The portal content: the menu of a portal section, read from the portal page, and its pages.
/// </summary>
public partial class PortalContentView : LoggedInBaseView
{
    public PortalContentView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    /// <summary>
    /// prevScrollY is passed to the base view's OnContentScrolled on each scroll and replaced by
    /// what it returns, so the next event compares against it.
    /// </summary>
    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);

    private PortalContentViewModel PortalContentVM => (PortalContentViewModel)BindingContext;

    public override void InitializeControls()
    {
        base.InitializeControls();
        GoBackWithin(webView);
    }

    private async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
    {
        // Failed or cancelled loads leave the menu built from the last successful page.
        if (e.Result != WebNavigationResult.Success)
        {
            return;
        }

        string html = await webView.EvaluateJavaScriptAsync("document.documentElement.outerHTML");
        PortalContentVM.CreateContentMenuFromHtml(html);
    }

    private void OnMenuItemTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject label && label.BindingContext is PortalContentMenu menu && menu.IsLink)
        {
            PortalContentVM.DisplayWebContent(menu.Title, menu.Link);
            webView.IsVisible = true;
        }
    }
}
