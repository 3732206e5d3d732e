/*
 * Shows the new business transfer cards in a scroll view. Its scroll events are passed on to the
 * host and, near the bottom, ask the view model for the next set of transfers. The filter tap and
 * card selection also go through the view model taken from the binding context.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The transfers tab of new business: where the transfers come from, then the transfer cards.
/// </summary>
public partial class TransfersTabContent : ContentView
{
    public ScrollView ContentScrollView => scrollView;

    NewBusinessViewModel NewBusinessVM => BindingContext as NewBusinessViewModel;

    public TransfersTabContent()
    {
        InitializeComponent();
    }

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    async void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);
        // Loads more once the offset comes within 10 of the furthest scroll. For example, content
        // 1000 high in a view 600 high starts loading at ScrollY 390, and each further scroll
        // event there calls again.
        if (NewBusinessVM is not null && scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
            await NewBusinessVM.FillNextTransferRecordSet();
    }

    public event EventHandler FilterTapped;

    void OnFilterTapped(object sender, EventArgs e)
    {
        // The filter tap is passed on only when a view model is bound and its cards are not
        // loading; with no view model the null does not equal false.
        if (NewBusinessVM?.IsCardsLoading == false)
            FilterTapped?.Invoke(sender, e);
    }

    async void OnTransferSelected(object sender, TappedEventArgs e)
    {
        if (e.Parameter is Models.TransferInfo transfer && NewBusinessVM is not null)
            await NewBusinessVM.NavigateToTransferDetails(transfer);
    }
}
