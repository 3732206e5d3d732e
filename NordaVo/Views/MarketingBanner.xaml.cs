/*
 * Forwards the banner's tap handler to the public MarketingBannerTapped event, keeping the
 * original sender and arguments.
 */
using NordaVo.Controls;
using System;

namespace NordaVo.Views;

public partial class MarketingBanner : ContentView
{
    public event EventHandler MarketingBannerTapped;

	public MarketingBanner()
	{
		InitializeComponent();
    }

    private void OnMarketingBannerTapped(object sender, EventArgs e)
    {
        // Nothing is raised while no handler is subscribed.
        MarketingBannerTapped?.Invoke(sender, e);
    }
}
