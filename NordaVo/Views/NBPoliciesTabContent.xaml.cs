/*
 * Hosts the new-business policies tab: scroll and filter-tap events go out to subscribers, while
 * paging and navigation go to the view model in the binding context. Scrolling near the bottom
 * requests the next record set.
 */
using NordaVo.ViewModels;
using NordaVo.Models;

namespace NordaVo.Views;

public partial class NBPoliciesTabContent : ContentView
{
    public ScrollView ContentScrollView
    {
        get => scrollView;
    }

    NewBusinessViewModel NewBusinessVM
    {
        // Falls back to a new view model when BindingContext isn't one, so calls below never act
        // on null.
        get => (BindingContext as NewBusinessViewModel) ?? new NewBusinessViewModel();
    }

    public NBPoliciesTabContent()
    {
        InitializeComponent();
    }

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    async void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);
        // With content 2000 tall and viewport 800, loading starts once ScrollY reaches 1190.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
        {
            await NewBusinessVM.FillNextNBPolicyRecordSet();
        }
    }

    public event EventHandler FilterTapped;

    void OnFilterTapped(object sender, EventArgs e)
    {
        // Filter taps are dropped while cards are loading.
        if (NewBusinessVM.IsCardsLoading == false)
        {
            FilterTapped?.Invoke(sender, e);
        }
    }

    async void OnNBPolicySelected(object sender, TappedEventArgs e)
    {
        // Taps whose parameter isn't an NBPolicySummary are ignored.
        if (e.Parameter is NBPolicySummary nbPolicyRecord)
        {
            await NewBusinessVM.NavigateToNBPolicyDetails(nbPolicyRecord);
        }
    }
}
