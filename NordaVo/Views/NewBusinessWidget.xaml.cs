using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The new business widget of the home page: case count, premium and quick filters.
/// </summary>
public partial class NewBusinessWidget : ContentView
{
    public NewBusinessWidget()
    {
        InitializeComponent();
    }

    private HomeViewModel HomeVM => BindingContext as HomeViewModel;

    private async void OnQuickFilterItemSelected(object sender, TappedEventArgs e)
    {
        if (e.Parameter is QuickFilterInfo filter && HomeVM is not null)
            await HomeVM.ApplyNBQuickFilter(filter.FilterTitle);
    }
}
