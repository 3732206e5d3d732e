/*
 * Points an embedded web page at one of two fixed addresses chosen by the page title. Back
 * navigation only raises the NavigateBack flag.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Threading.Tasks;

namespace NordaVo.ViewModel
{
    public class WebFormsViewModel : BaseViewModel
    {
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                this.IsLoading = true;
                // The title comes from contentTitle, held by the base view model, and also names
                // the analytics screen.
                this.PageTitle = this.contentTitle;
                AnalyticsService.LogScreenToGoogleAnalytics(this.contentTitle);
                // Only an exact "Quick Quote" title selects the first address; any other title
                // gets the second.
                this.WebSourceUrl = this.PageTitle == "Quick Quote" ? "https://www.agency.example/nwi/main/FormPostAuth0.aspx?UserConnection=MELLELIAAgentsDB" : "https://www.agency.example/agent/sso/igo-eapp";
            }
            catch (Exception)
            {
            }
            finally
            {
                // Init does no awaited work, so IsLoading is false again as soon as Init returns.
                this.IsLoading = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            this.Navigator.CurrentPage = PageName.QUICK_QUOTE_EAPP;
        }

        /// <summary>
        /// Replaces the base back behaviour with setting NavigateBack and returns an already
        /// completed task.
        /// </summary>
        protected override Task ExecuteNavigateBackCommand()
        {
            NavigateBack = true;
            return Task.Delay(0);
        }
    }
}
