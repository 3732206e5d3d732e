/*
 * Loads the incentives list when the page is initialised and opens the details page for a chosen
 * incentive. Init shows the card loader while FillPageData fetches the data, and the loader is
 * cleared even on failure.
 */
using NordaVo.Utility;
using NordaVo.Model;
using System;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    /// <summary>
    /// Defines the IncentivesViewModel class.
    /// </summary>
    public class IncentivesViewModel : BaseViewModel
    {
        #region Fields

        private IncentivesResponse incentivesInfo;

        #endregion

        public IncentivesResponse IncentivesInfo
        {
            get { return incentivesInfo; }
            set { SetProperty(ref incentivesInfo, value); }
        }

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                PageTitle = "Incentives";
                // Set before the fetch and cleared in finally, so the loader hides even if
                // FillPageData throws.
                Animate = IsCardsLoading = true;

                SetGlobalIconsVisibility();

                //Fill data
                await FillPageData();
            }
            catch (Exception)
            {
            }
            finally
            {
                Animate = IsCardsLoading = false;
            }
        }

        /// <summary>
        /// Method to be called when the page is about to appear.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.IncentivesView;
            AnalyticsService.LogScreenToGoogleAnalytics("Incentives");
        }

        /// <summary>
        /// Fetches the incentives and fills the page data.
        /// </summary>
        /// <returns>The Task</returns>
        private async Task FillPageData()
        {
            // Reset to an empty response before the call, so a failed call shows an empty page and
            // not earlier data.
            IncentivesInfo = new IncentivesResponse();
            var incentivesResponse = await IncentivesHandler.GetIncentives();
            //Handle Error
            if (!HandleServiceCallErrors(incentivesResponse, true, true)) return;

            IncentivesInfo = incentivesResponse.Result;
        }

        public async Task ViewIncentiveDetails(IncentiveInfo incentiveInfo)
        {
            // The IncentiveInfo is the only navigation argument, which
            // IncentiveDetailsViewModel.Init reads as args[0]; the selection is logged after
            // navigation completes.
            await Navigator.NavigateTo(PageName.IncentiveDetailsView, new object[] { incentiveInfo });
            UserActivityLogHandler.LogUserActivity(Constants.UserActivity.INCENTIVE_SELECTED, incentiveInfo.IncentiveName);
        }
    }
}
