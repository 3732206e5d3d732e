/*
 * Code-behind that hooks an embedded web page's navigation, cancelling PDF, "tel:" and "ContactUs"
 * links and passing every URL to the view model, and clears the loading flag once a page finishes.
 */
using NordaVo.Utilities;

namespace NordaVo.Views;

public partial class ServiceFormsView : LoggedInBaseView
{
    private double prevScrollY;

    /// <summary>
    /// Falls back to a new view model when the binding context is not one.
    /// </summary>
    private ViewModels.ServiceFormsViewModel ServiceFormsVM
        => BindingContext as ViewModels.ServiceFormsViewModel ?? new ViewModels.ServiceFormsViewModel();

    public ServiceFormsView()
    {
        InitializeComponent();
    }

    private void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        // Keeps the returned offset for the next scroll comparison.
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }

    private async void OnWebPageNavigating(object sender, WebNavigatingEventArgs e)
    {
        bool isPdf = Helpers.IsPdfUrl(e.Url);

        // Cancel is set before the await so the web view reads it before the handler returns.
        e.Cancel = isPdf || e.Url.StartsWith("tel:") || e.Url.Contains("ContactUs");

        await ServiceFormsVM.HandleWebPageNavigation(e.Url, isPdf);
    }


    private void OnWebPageNavigated(object sender, WebNavigatedEventArgs e)
    {
        ServiceFormsVM.IsLoading = false;
    }
}
