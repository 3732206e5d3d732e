/*
 * Code-behind for a MAUI view that hands its XAML-defined scroll view and two block charts to a
 * host, passes scroll events outward and sends the banner close tap to the bound HomeViewModel.
 */
#nullable disable
using NordaVo.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewTabContent : ContentView
    {
        public event System.EventHandler<ScrolledEventArgs> ContentScrolled;

        public Controls.CustomScrollView ContentScrollView
        {
            get
            {
                return scrollView;
            }
        }

        public Controls.BlockChart IncentiveBlockChartTotal
        {
            get
            {
                return incentiveBlockChartTotal;
            }
        }

        public Controls.BlockChart IncentiveBlockChartLife
        {
            get
            {
                return incentiveBlockChartLife;
            }
        }

        public OverviewTabContent()
        {
            InitializeComponent();
        }

        private void OnContentScrolled(object sender, ScrolledEventArgs e)
        {
            // Re-raises the event with the original sender, so subscribers see the scroll view
            // rather than this view; with no subscribers nothing happens.
            ContentScrolled?.Invoke(sender, e);
        }

        void OnCloseBannerTapped(object sender, System.EventArgs e)
        {
            // When BindingContext is null or not a HomeViewModel, the cast gives null and the tap
            // does nothing.
            var homeBindingContext = BindingContext as HomeViewModel;

            homeBindingContext?.ExecuteMarketingBannerCloseCommand();
        }
    }
}
