/*
 * Loads the list of incentives for the incentives page and opens the details of one. Init sets the
 * title, shows the loading state and awaits FillPageData. ViewIncentiveDetails navigates to the
 * details page, passing the chosen incentive, which IncentiveDetailsViewModel.Init reads as its
 * first argument.
 */
using System;
using System.Threading.Tasks;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels
{
    public class IncentivesViewModel : BaseViewModel
    {
        #region Private Variables
        private IncentivesResponse incentivesInfo;
        #endregion

        #region Public Variables
        public IncentivesResponse IncentivesInfo
        {
            get => incentivesInfo;
            set => SetProperty(ref incentivesInfo, value);
        }
        #endregion

        #region Base Methods
        /// <summary>
        /// Being async void, Init returns to its caller before the data arrives; errors are only
        /// logged here.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                // Set Page Properties
                PageTitle = Strings.INCENTIVES;

                Animate = IsCardsLoading = true;
                SetGlobalIconsVisibility();

                // fill page data
                await FillPageData();

            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Animate = IsCardsLoading = false;

            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            //Set current page for global navigation
            Navigator.CurrentPage = PageName.IncentivesPage;

            AnalyticsHelper.LogScreenToGoogleAnalytics("Incentives");
        }
        #endregion

        #region Methods        
        private async Task FillPageData()
        {
            // Reset first, so a failed call leaves an empty response rather than earlier data.
            IncentivesInfo = new IncentivesResponse();

            ServiceResponse<IncentivesResponse> response = await IncentivesHandler.GetIncentives();
            if (!HandleServiceCallErrors(response))
                return;

            IncentivesInfo = response.Result!;
        }

        public async Task ViewIncentiveDetails(IncentiveInfo incentiveInfo)
        {
            await Navigator.NavigateTo(PageName.IncentiveDetailsPage, incentiveInfo);

            // The activity is logged only after navigation has completed.
            UserActivityLogHandler.LogUserActivity(UserActivityIds.INCENTIVES_DETAILS, incentiveInfo.IncentiveName);
        }        
        #endregion

    }
}
