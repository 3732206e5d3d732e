using System;
using System.Threading.Tasks;
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class QuickQuoteViewModel : BaseViewModel
    {
        bool navigateBack;
        /// <summary>
        /// Set to true when the user asks to go back; nothing in this class ever resets it to
        /// false.
        /// </summary>
        public bool NavigateBack
        {
            get
            {
                return navigateBack;
            }
            set
            {
                SetProperty(ref navigateBack, value);
            }
        }

        // Called when the View Model is activated
        public override void Init(params object[] args)
        {
            try
            {
                // Call the base class
                base.Init(args);

                // Store the page title
                base.PageTitle = "Quick Quote";
            }
            catch (Exception)
            {

            }
        }

        // Called from the View's OnAppearing method
        public override void OnAppearing()
        {
            // Call the base class
            base.OnAppearing();

            // Log the event in Google Analytics
            AnalyticsService.LogScreenToGoogleAnalytics("Quick Quote");

            // Store the current page
            Navigator.CurrentPage = PageName.QuickQuote;
        }

        #region Commands

        protected override Task ExecuteNavigateBackCommand()
        {
            // The back request only sets this flag; this class performs no navigation itself, so
            // whatever observes NavigateBack must act on it.
            NavigateBack = true;

            // The work is synchronous, so a zero-length delay hands callers a task that has
            // already finished.
            return Task.Delay(0);
        }

        #endregion
    }
}
