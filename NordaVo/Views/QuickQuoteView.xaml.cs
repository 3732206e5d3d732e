using NordaVo.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickQuoteView : LoggedInBaseView
    {
        /// <summary>
        /// Gets the quick quote part of the view model.
        /// </summary>
        /// <value>The quick quote VM.</value>
        private QuickQuoteViewModel QuickQuoteVM => (this.BindingContext as QuickQuoteViewModel) ?? new QuickQuoteViewModel();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Views.QuickQuoteView" /> class.
        /// </summary>
        public QuickQuoteView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initialization of the controls.
        /// </summary>
        public override void InitializeControls()
        {
            base.InitializeControls();
            // Subscribes after base initialization, which is assumed to set CurrentViewModel; the
            // handler stays attached for as long as the view model lives.
            CurrentViewModel.PropertyChanged += OnQuickQuoteViewModelPropertyChanged;
        }

        /// <summary>
        /// Called when [quick quote view model property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnQuickQuoteViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // QuickQuoteVM falls back to a fresh view model when the binding context is another
            // type, so NavigateBack is read from an instance that raised no event.
            if (e.PropertyName == nameof(QuickQuoteVM.NavigateBack) && QuickQuoteVM.NavigateBack)
            {
                // There is back navigation from the Quick Quote WEB app view model.
                if (webView.CanGoBack)
                {
                    // Perform our custom navigation.
                    webView.GoBack();
                }
            }
            // Reset on every property change so the next NavigateBack request raises a change
            // again; otherwise the flag could stay true and a later request would not be seen.
            this.QuickQuoteVM.NavigateBack = false;
        }
        
        /// <summary>
        /// Called when [web page is navigating].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WebNavigatingEventArgs"/> instance containing the event data.</param>
        private void OnWebPageNavigating(object sender, WebNavigatingEventArgs e)
        {
            // IsLoading is set here and cleared only in OnWebPageNavigated.
            QuickQuoteVM.IsLoading = true;
        }
        
        /// <summary>
        /// Called when [web page is navigated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="WebNavigatedEventArgs"/> instance containing the event data.</param>
        private void OnWebPageNavigated(object sender, WebNavigatedEventArgs e)
        {
            QuickQuoteVM.HasBackNavigation = !e.Url.Contains("SplashMobile");
            // Back navigation is offered everywhere except the start page, detected by
            // "SplashMobile" in the URL. The iOS reload applies only to new pages away from that
            // page, so the reload's own navigation is not a new page and does not repeat the
            // reload.
            if (Device.RuntimePlatform == Device.iOS && e.NavigationEvent == WebNavigationEvent.NewPage
                && !e.Url.Contains("SplashMobile"))
            {
                //on iOS after entering the WEB quick quote page this forces the current navigation event to be reprocessed correctly
                webView.Reload();
            }

            QuickQuoteVM.IsLoading = false;
        }
    }
}
