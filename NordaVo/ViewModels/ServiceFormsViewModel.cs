/*
 * Sets up the Service Forms page and routes links tapped inside it: PDFs open in the PDF viewer,
 * tel: links start a phone call, and ContactUs links open the support page unless it is already
 * the current page.
 */
namespace NordaVo.ViewModels
{
    public class ServiceFormsViewModel : BaseViewModel
    {
        public override void Init(params object[] args)
        {
            base.Init(args);
            PageTitle = "Service Forms";
            SetGlobalIconsVisibility();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ServiceFormsPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Service Forms");
        }

        public async Task HandleWebPageNavigation(string url, bool isPdf)
        {
            try
            {
                IsLoading = true;
                await Task.Delay(5);

                // Order matters here: isPdf wins over the URL checks, and a tel: link has its
                // prefix and hyphens removed, so tel:123-4567 dials 1234567; any other URL is
                // ignored.
                if (isPdf)
                    await Navigator.NavigateTo(PageName.ShowPdfPage, new Uri(url));
                else if (url.StartsWith("tel:"))
                    Helpers.MakePhoneCall(url.Replace("tel:", string.Empty).Replace("-", string.Empty));
                else if (url.Contains("ContactUs") && Navigator.CurrentPage != PageName.SupportPage)
                    await Navigator.NavigateTo(PageName.SupportPage);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
