/*
 * Wraps a scrolling credit-history view, passing scroll and filter taps to the parent and asking
 * the bound view model for more records near the bottom.
 */
using NordaVo.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class IncentiveCreditHistoryTab : ContentView
{
    public ScrollView ContentScrollView => scrollView;
    /// <summary>
    /// Creates a new, unbound view model on each access when the binding context is another type.
    /// </summary>
    private IncentiveDetailsViewModel IncentiveDetailsVM => BindingContext as IncentiveDetailsViewModel ?? new();

    public IncentiveCreditHistoryTab()
    {
        InitializeComponent();
    }

    #region - Event Handlers -
    public event EventHandler<ScrolledEventArgs> ContentScrolled;
    private async void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);
        // Fires within 10 units of the bottom, e.g. content 1000 and viewport 400 load at ScrollY
        // 590.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - (scrollView.Height + 10))
        {
            await IncentiveDetailsVM.FillNextCreditHistoryRecordSet();
        }
    }

    public event EventHandler FilterTapped;
    private void OnFilterTapped(object sender, EventArgs e)
    {
        // Filter taps are dropped while cards are loading.
        if (!IncentiveDetailsVM.IsCardsLoading)
        {
            FilterTapped?.Invoke(sender, e);
        }
    }
    #endregion
}
