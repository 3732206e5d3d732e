/*
 * Code-behind that expands or collapses a quick-filter list with a 400 ms height animation and
 * passes a tapped filter's title to the home view model. Both handlers reach the view model
 * through HomeVM.
 */
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransfersWidget : ContentView
{
    /// <summary>
    /// When BindingContext is not a HomeViewModel, each read returns a new instance, so separate
    /// reads do not share state.
    /// </summary>
    private HomeViewModel HomeVM => BindingContext as HomeViewModel ?? new();

    public TransfersWidget()
    {
        InitializeComponent();
    }

    private async void OnExpandCollapseClicked(object sender, EventArgs e)
    {
        // Taps are ignored while cards are loading.
        if (HomeVM.IsCardsLoading) return;

        if (trQuickFilters.IsVisible)
        {
            new Animation(v => trQuickFilters.HeightRequest = v, trQuickFilters.Height, 0)
                .Commit(trQuickFilters, "TRQuickFilters",
                    length: 400, easing: Easing.Linear);

            // Hiding only after the animation's 400 ms lets the collapse play out.
            await Task.Delay(400);
            labelExpandCollapse.Text = "Show More";
            imageExpandCollapse.Rotation = 0;
            trQuickFilters.IsVisible = false;
        }
        else
        {
            labelExpandCollapse.Text = "Hide";
            imageExpandCollapse.Rotation = 180;
            trQuickFilters.IsVisible = true;
            // Target height is 66 per filter; for example, 3 filters expand to 198.
            new Animation(v => trQuickFilters.HeightRequest = v, 0, HomeVM.TRQuickFilters.Count * 66)
                .Commit(trQuickFilters, "TRQuickFilters",
                    length: 400, easing: Easing.Linear);
        }
    }

    private async void OnQuickFilterItemSelected(object sender, TappedEventArgs e)
    {
        var filter = e.Parameter as QuickFilterInfo;
        if (filter is not null)
            await HomeVM.ApplyTRQuickFilter(filter.FilterTitle);
    }
}
