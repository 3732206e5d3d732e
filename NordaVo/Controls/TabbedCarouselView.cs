/*
 * Pairs a horizontal list of tab headers with a non-looping carousel. Both are fed from one
 * collection, so a tab and its page share an index. Any change of the carousel's current item,
 * whether from a swipe, a tab tap or code, is forwarded as CarouselFlipped with the carousel's own
 * arguments.
 */
using System.Collections.ObjectModel;
using NordaVo.Models;

namespace NordaVo.Controls;

/// <summary>
/// Tabs over a carousel: each item's title is a tab and its CarouselItemTemplate the page under it. Tapping
/// a tab or swiping flips the carousel and raises CarouselFlipped.
/// </summary>
public class TabbedCarouselView : ContentView
{
    #region fieldvariables

    private readonly CollectionView tabs;
    private readonly CarouselView carousel;
    private ObservableCollection<CarouselItemInfo> itemSource;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the tabs and their pages.
    /// </summary>
    public ObservableCollection<CarouselItemInfo> ItemSource
    {
        get => itemSource;
        set
        {
            itemSource = value;
            // Both views get the same instance, so adding or removing items in the collection
            // updates tabs and pages together.
            tabs.ItemsSource = carousel.ItemsSource = value;
        }
    }

    /// <summary>
    /// Gets or sets the position of the page shown.
    /// </summary>
    public int CurrentPosition
    {
        get => carousel.Position;
        set
        {
            carousel.Position = value;
            // Position is always set, but CurrentItem only for an index inside the collection. For
            // example, with three items, 3 or -1 sets Position but no CurrentItem.
            if (itemSource != null && value >= 0 && value < itemSource.Count)
            {
                carousel.CurrentItem = itemSource[value];
            }
        }
    }

    #endregion

    #region Events

    public event EventHandler<CurrentItemChangedEventArgs> CarouselFlipped;

    #endregion

    #region Constructor

    public TabbedCarouselView()
    {
        tabs = new CollectionView
        {
            ItemsLayout = LinearItemsLayout.Horizontal,
            HeightRequest = 44,
            ItemTemplate = new DataTemplate(CreateTab)
        };

        carousel = new CarouselView
        {
            Loop = false,
            IsSwipeEnabled = true,
            ItemTemplate = new DataTemplate(() =>
            {
                var page = new ContentView();
                // The page's content is bound to the item's CarouselItemTemplate, so that member
                // must hold a view, not a template.
                page.SetBinding(ContentView.ContentProperty, nameof(CarouselItemInfo.CarouselItemTemplate));
                return page;
            })
        };
        carousel.CurrentItemChanged += (sender, e) => CarouselFlipped?.Invoke(this, e);

        var grid = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
        grid.Add(tabs, 0, 0);
        grid.Add(carousel, 0, 1);
        Content = grid;
    }

    #endregion

    #region Private methods

    private View CreateTab()
    {
        var title = new Label { FontFamily = "OSSemibold", FontSize = 14, Padding = new Thickness(15, 10), VerticalTextAlignment = TextAlignment.Center };
        title.SetBinding(Label.TextProperty, nameof(CarouselItemInfo.Title));
        var tap = new TapGestureRecognizer();
        // The tapped tab's item comes from the label's binding context, and its index in
        // itemSource becomes the position. An item missing from the collection gives -1.
        tap.Tapped += (sender, e) => CurrentPosition = itemSource.IndexOf((CarouselItemInfo)title.BindingContext);
        title.GestureRecognizers.Add(tap);
        var count = new Label { FontFamily = "OSSemibold", FontSize = 12, VerticalTextAlignment = TextAlignment.Center };
        count.SetBinding(Label.TextProperty, nameof(CarouselItemInfo.TabContentCount));
        count.SetBinding(IsVisibleProperty, nameof(CarouselItemInfo.TabContentCount), converter: new StringBooleanConverter());
        return new HorizontalStackLayout { Children = { title, count } };
    }

    #endregion
}
