using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The client intelligence widget of the home page: client and event counts and the categories.
/// </summary>
public partial class ClientIntelligenceWidget : ContentView
{
    public ClientIntelligenceWidget()
    {
        InitializeComponent();
    }

    private HomeViewModel HomeVM => BindingContext as HomeViewModel;

    private async void OnQuickFilterItemSelected(object sender, TappedEventArgs e)
    {
        if (e.Parameter is QuickFilterInfo filter && HomeVM is not null)
            await HomeVM.ApplyCICategoryFilter(filter.FilterTitle);
    }
}
