/*
 * Relays the scroll view's scroll events to listeners and asks the view model for the next set of
 * commission records near the bottom; filter taps are passed on only while commissions aren't
 * loading.
 */
using NordaVo.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class CommissionsTabContent : ContentView
{
    /// <summary>
    /// If the binding context isn't this view model, each access builds a fresh one.
    /// </summary>
    ClientPolicyDetailsViewModel ClientPolicyDetailsVM => 
        BindingContext as ClientPolicyDetailsViewModel ?? new ClientPolicyDetailsViewModel();

    public ScrollView ContentScrollView => scrollView;
    
    public event EventHandler<ScrolledEventArgs>? ContentScrolled;

	public CommissionsTabContent()
	{
		InitializeComponent();
	}

    async void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        ContentScrolled?.Invoke(sender, e);

        // Triggers within 10 units of the bottom, e.g. content 1000 high in a 400-high view loads
        // at ScrollY 590 or more.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
        {
            await ClientPolicyDetailsVM.FillNextCommissionsRecordSet();
        }
    }

    public event EventHandler? FilterTapped;

    void OnFilterTapped(object sender, EventArgs e)
    {
        if (ClientPolicyDetailsVM.IsCommissionsLoading)
        {
            return;
        }
        
        FilterTapped?.Invoke(sender, e);
    } 
}
