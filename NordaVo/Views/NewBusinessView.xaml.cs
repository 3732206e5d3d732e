/*
 * Builds a two-tab carousel page, one tab for new business policies and one for transfers, and
 * gives both tabs the page's binding context. InitializeControls subscribes to view model property
 * changes and then fills the carousel. Flipping to a tab adjusts the page scroll and asks the view
 * model to load that tab's data. The view model can move the carousel to the transfers tab by
 * setting FlipToTransfersTab. Tapping the icon returns to the first tab, or scrolls to the top if
 * already there.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewBusinessView : LoggedInBaseView
{
    /// <summary>
    /// When the binding context is not a NewBusinessViewModel, this returns a new, unbound instance
    /// on each access instead of null.
    /// </summary>
    private NewBusinessViewModel NewBusinessVM => BindingContext as NewBusinessViewModel ?? new NewBusinessViewModel();

    public NewBusinessView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnNBViewModelPropertyChanged;
        SetCarouselTabs();
    }

    private void OnNBViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Reacts only when the flag becomes true; position 1 is the transfers tab added in
        // SetCarouselTabs.
        if (e.PropertyName == nameof(NewBusinessViewModel.FlipToTransfersTab) && NewBusinessVM.FlipToTransfersTab)
        {
            carouselView.CurrentPosition = 1;
        }
    }

    private void SetCarouselTabs()
    {
        ObservableCollection<CarouselItemInfo> list = [];

        #region TAB #1

        // Each tab takes the BindingContext present at this moment, so a context assigned after
        // InitializeControls does not reach the tabs.
        NBPoliciesTabContent nbTabContent = new() { BindingContext = BindingContext };
        nbTabContent.ContentScrolled += (object sender, ScrolledEventArgs e) => { OnCarouselTabContentScrolled(carouselView, e); };
        nbTabContent.FilterTapped += OnFilterTapped;

        list.Add(new CarouselItemInfo
        {
            Position = 0,
            Title = "ALL",
            CarouselItemTemplate = nbTabContent,
            ContentScrollView = nbTabContent.ContentScrollView,
        });

        #endregion

        #region TAB #2

        TransfersTabContent transfersTabContent = new() { BindingContext = BindingContext };
        transfersTabContent.ContentScrolled += (object sender, ScrolledEventArgs e) => { OnCarouselTabContentScrolled(carouselView, e); };
        transfersTabContent.FilterTapped += OnFilterTapped;

        list.Add(new CarouselItemInfo
        {
            Position = 1,
            Title = "TRANSFERS",
            CarouselItemTemplate = transfersTabContent,
            ContentScrollView = transfersTabContent.ContentScrollView,
        });

        #endregion

        carouselView.ItemSource = list;
        carouselView.CarouselFlipped += OnCarouselFlipped;
    }

    private async void OnCarouselFlipped(object sender, CurrentItemChangedEventArgs e)
    {
        if (e.CurrentItem is not CarouselItemInfo cii)
            return;

        SetPageScrollOnCarouselFlipped(cii);

        if (cii.Title == "ALL")
        {
            await NewBusinessVM.FillNBPoliciesTab();
        }
        else if (!NewBusinessVM.FlipToTransfersTab)
        {
            // Transfers are not reloaded here while FlipToTransfersTab is set.
            await NewBusinessVM.FillTransfersTab();
        }
    }

    protected override async Task OnNBIconTapped()
    {
        // On a later tab, a tap only returns to the first tab and does not scroll.
        if (carouselView.CurrentPosition > 0)
        {
            carouselView.CurrentPosition = 0;
        }

        else if (CurrentPageScrollView is not null)
        {
            await CurrentPageScrollView.ScrollToAsync(0, 0, true);
        }
    }
}
