/*
 * Builds a two-tab carousel for an incentive's page: a details tab and a credit history tab. Both
 * tabs share the page's binding context and pass their scroll events to the base view's carousel
 * scroll handling. When the carousel flips, the page scroll is adjusted and the flip is logged
 * with the tab title. Credit history items are filled only when that tab is shown. The tabs take
 * the binding context that is present when InitializeControls runs.
 */
using Microsoft.Maui.Controls.Xaml;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;
using System.Collections.ObjectModel;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class IncentiveDetailsView : LoggedInBaseView
{
    public IncentiveDetailsView()
    {
        InitializeComponent();
    }

    #region Overrides

    public override void InitializeControls()
    {
        base.InitializeControls();

        // The tabs are created after the base setup has run.
        SetCarouselTabs();
    }

    #endregion

    #region Helpers

    private void SetCarouselTabs()
    {
        var items = new ObservableCollection<CarouselItemInfo>();

        var tab1 = new IncentiveDetailsTab()
        {
            BindingContext = BindingContext,
        };
        tab1.ContentScrolled += (sender, e) =>
        {
            // The carousel, not the tab, is passed as the sender, so both tabs feed the same
            // scroll handling.
            OnCarouselTabContentScrolled(carouselView, e);
        };

        items.Add(new CarouselItemInfo()
        {
            Position = 0,
            Title = "DETAILS",
            CarouselItemTemplate = tab1,
            ContentScrollView = tab1.ContentScrollView
        });

        var tab2 = new IncentiveCreditHistoryTab()
        {
            BindingContext = BindingContext
        };
        tab2.ContentScrolled += (sender, e) =>
        {
            OnCarouselTabContentScrolled(carouselView, e);
        };
        // Only the credit history tab raises filter taps.
        tab2.FilterTapped += OnFilterTapped;

        items.Add(new CarouselItemInfo()
        {
            Position = 1,
            Title = "CREDIT HISTORY",
            CarouselItemTemplate = tab2,
            ContentScrollView = tab2.ContentScrollView
        });

        carouselView.ItemSource = items;
        carouselView.CarouselFlipped += OnCarouselFlipped;
    }

    #endregion

    #region Event Handlers

    private void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
    {
        var itemInfo = e.CurrentItem as CarouselItemInfo;
        // Any current item that is not a CarouselItemInfo is ignored.
        if (itemInfo is null)
        {
            return;
        }

        SetPageScrollOnCarouselFlipped(itemInfo);

        UserActivityLogHandler.LogUserActivity(UserActivityType.Flipped, itemInfo.Title);

        #region Credit History related Operations

        // Position 1 is the credit history tab built above, so its items load on each flip to it
        // rather than when the carousel is built.
        if (itemInfo.Position == 1)
        {
            //fill credit history items
            if (BindingContext is IncentiveDetailsViewModel viewModel)
            {
                viewModel.FillCreditHistoryTab();
            }
        }

        #endregion
    }

    #endregion
}
