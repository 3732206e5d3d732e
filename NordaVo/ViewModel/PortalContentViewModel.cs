/*
 * Drives a page that shows agent portal web content next to a menu built from that page's HTML.
 * Init starts a background fetch of suppression configuration, then polls until single sign-on is
 * active before setting the portal URL. CreateContentMenuFromHtml waits for that fetch if it is
 * still running, builds ContentMenu from the HTML and the suppression map, and may open annuity
 * training directly. DisplayWebContent changes the title to "Back", and back navigation compares
 * the title with contentTitle to choose between leaving the page and stepping back inside the web
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using HtmlAgilityPack;

using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;

using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class PortalContentViewModel : BaseViewModel
    {
        #region **Fields**

        /// <summary>
        /// Set in Init when exactly two arguments arrive; CreateContentMenuFromHtml reads it to
        /// open annuity training once the menu is built.
        /// </summary>
        bool navigateToAnnuityTraining = false;

        Task suppressionConfigTask;
        CancellationToken cancellationToken;
        Dictionary<string, List<string>> suppressionDict;

        #endregion

        #region **Properties**

        List<PortalContentMenu> contentMenu;
        public List<PortalContentMenu> ContentMenu
        {
            get => contentMenu;
            set => SetProperty(ref contentMenu, value);
        }

        #endregion

        #region **Base Methods**

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                HasBackNavigation = IsLoading = true;
                PageTitle = contentTitle;

                AnalyticsService.LogScreenToGoogleAnalytics(contentTitle);

                if (!BusinessFacade.Instance.IsSSOActive)
                {
                    IsGifLoading = true;
                    await Task.Delay(100);
                    IsGifLoading = false;
                }

                // Example: Init(x, y) passes two items and turns the annuity shortcut on; one or
                // three items leave it off.
                navigateToAnnuityTraining = args.HasValidItem() && args.Count() == Constants.Numeric.TWO;

                // The fetch runs only when HasValidItem rejects suppressionDict, so a map filled
                // by an earlier Init is reused.
                if (!suppressionDict.HasValidItem())
                {
                    CancellationTokenSource source = new CancellationTokenSource();
                    cancellationToken = source.Token;
                    GetPortalContentSuppressionConfig();
                }

                // Init stays suspended here, checking every 100 ms with no time limit, so the
                // portal URL is assigned only after SSO becomes active.
                while (!BusinessFacade.Instance.IsSSOActive)
                {
                    await Task.Delay(100);
                }

                WebSourceUrl = "https://portal.example/agent/";
            }
            catch (Exception) { IsLoading = false; }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PortalContentPage;
        }

        #endregion

        #region **Methods**

        void GetPortalContentSuppressionConfig()
        {
            // The continuation stores the config in suppressionDict, which
            // CreateContentMenuFromHtml reads after waiting on this task. A failed lookup, or one
            // with no configuration, suppresses nothing, so the menu is still built.
            suppressionConfigTask = Task.Factory.StartNew(() => ConfigurationHandler.GetPortalContentSuppressionConfig().Result, cancellationToken)
                                     .ContinueWith(serviceResponse => suppressionDict = (serviceResponse.IsCompletedSuccessfully ? serviceResponse.Result : null) ?? new Dictionary<string, List<string>>());
        }

        public void CreateContentMenuFromHtml(string html)
        {
            try
            {
                // Task.WaitAll blocks the calling thread until the continuation has stored the
                // map, so FillPortalContentMenu never reads a map that is still loading.
                if (suppressionConfigTask != null && !suppressionConfigTask.IsCompleted)
                {
                    Task.WaitAll(suppressionConfigTask);
                }

                // The HTML is searched under "Training" when the page title is "Training
                // Resources"; any other title is used as it is.
                string title = contentTitle == "Training Resources" ? 
                                                "Training" : 
                                                contentTitle;

                IEnumerable<HtmlNode> contentMenuNodes = Helpers.ExtractContentMenuNodesFromHtml(html, title);

                if (contentMenuNodes.HasValidItem())
                {
                    List<PortalContentMenu> portalContentMenu = ConfigurationHandler.FillPortalContentMenu(contentMenuNodes, suppressionDict);
                    ContentMenu = portalContentMenu ?? new List<PortalContentMenu>();
                }
                else
                {
                    ContentMenu = new List<PortalContentMenu>();
                }

                // Reached only after ContentMenu is assigned; an exception before this point skips
                // the shortcut, and the finally still clears IsLoading.
                if (navigateToAnnuityTraining)
                {
                    DisplayWebContent("Things to Do - Annuity Training", "agent/training/product-training/annuities");
                    UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedAnnuityTraining);
                }
            }
            catch (Exception) { }
            finally { IsLoading = false; }
        }

        public void DisplayWebContent(string title, string url)
        {
            PageTitle = "Back";
            // Trim removes the first character of each symbol constant from both ends, the quote
            // character first and then the slash, before the path is appended to the portal host.
            WebSourceUrl = $"https://portal.example/{url.Trim(Constants.Symbol.DOUBLE_QUOTE[0]).Trim(Constants.Symbol.FORWARD_SLASH[0])}";
            
            AnalyticsService.LogEventsToGoogleAnalytics("Portal Content", "View portal content screen", $"{contentTitle} - {title}");
            UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedPortalContent, title);
        }

        #endregion

        #region **Back Navigation**

        protected override Task ExecuteNavigateBackCommand()
        {
            // DisplayWebContent sets the title to "Back", so once a menu item is opened the title
            // differs from contentTitle and a back press sets NavigateBack instead of leaving the
            // page.
            if (PageTitle == contentTitle)
            {
                Navigator.NavigateBack();
            }
            else
            {
                // Forces the page to navigate to the previous page within the page.
                NavigateBack = true;
            }

            return Task.Delay(Constants.Numeric.ZERO);
        }

        #endregion
    }
}
