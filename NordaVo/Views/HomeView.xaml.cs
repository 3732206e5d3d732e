/*
 * Code-behind for the home page that passes scrolling, banner taps, carousel flips and news feed
 * taps on to the HomeViewModel in the binding context, doing nothing while that context is absent.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class HomeView : LoggedInBaseView
{
    private HomeViewModel HomeVM => BindingContext as HomeViewModel;

    private double prevScrollY;

    public HomeView()
    {
        InitializeComponent();
        // This must follow InitializeComponent, because scrollView exists only after the XAML is
        // loaded.
        CurrentPageScrollView = scrollView;
    }

    /// <summary>
    /// Loads the next news feeds once the page is scrolled within 10 units of its bottom.
    /// </summary>
    private async void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        // The base overload's return value is stored as the previous offset for the next scroll
        // event.
        prevScrollY = OnContentScrolled(e, prevScrollY);
        // With content 1000 high and a viewport of 600, loading starts once ScrollY reaches 390.
        if (HomeVM is not null && scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
            await HomeVM.FillNextNewsFeedRecordSet();
    }

    private void OnMarketingBannerTapped(object sender, EventArgs e)
    {
        // A null or empty link is ignored.
        if (HomeVM?.MarketingBannerInfo?.Link is { Length: > 0 } link)
            HomeVM.OpenInAppWebViewer(link);
    }

    private void OnFeaturedVideoCarouselFlipped(object sender, CurrentItemChangedEventArgs e) => HomeVM?.UpdateCarouselScrollIndicator(carouselFeaturedVideos.Position);

    private void OnNewsFeedTapped(object sender, EventArgs e)
    {
        // The tapped element's binding context is its feed item, and feeds with blank links are
        // ignored.
        if ((sender as BindableObject)?.BindingContext is NewsFeed feed && !string.IsNullOrWhiteSpace(feed.Link))
            HomeVM?.OpenInAppWebViewer(feed.Link);
    }
}
