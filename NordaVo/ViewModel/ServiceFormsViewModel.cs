/*
 * Sets up the Service Forms screen and decides which links in its web content the app handles
 * itself instead of letting the web view load them.
 */
using System;
using System.Linq;
using NordaVo.Utility;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class ServiceFormsViewModel : BaseViewModel
    {
        #region Override Methods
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
            AnalyticsService.LogScreenToGoogleAnalytics("Service Forms");
        }
        #endregion

        #region Method
        /// <summary>
        /// Handles the web page redirection URLs in Service Forms screen.
        /// </summary>
        /// <returns>
        /// True when the URL was handled and should not be loaded.
        /// </returns>
        public bool HandleWebPageNavigation(string url)
        {
            try
            {
                // The checks run in this order, so a PDF link opens in the PDF viewer even if it
                // also matches a later rule.
                if (Helpers.IsPdfUrl(url))
                {
                    Navigator.NavigateTo(PageName.ShowPdfPage, new Uri(url));
                    return true;
                }
                else if (url.Contains("ContactUs"))
                {
                    // Returns true even when the Support page is already showing, so the link is
                    // consumed without a second navigation.
                    if(Navigator.CurrentPage != PageName.SupportPage)
                        Navigator.NavigateTo(PageName.SupportPage);
                    return true;
                }
                else if (url.StartsWith("tel:"))
                {
                    // Strips the scheme and the dashes: "tel:123-456" becomes "123456".
                    UtilityService.MakePhoneCall("Customer Relation", url.Replace("tel:", string.Empty).Replace("-", string.Empty));
                    return true;
                }
                else if (url.Contains("www.company.example"))
                {
                    // Links to this site are not handled here, and the method returns false so the
                    // web view loads them.
                    IsLoading = true;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                IsLoading = false;
            }

            // Also reached when a check throws, so the web view then loads the URL.
            return false;
        }

        #endregion
    }
}
