using NordaVo.ViewModels;
using NordaVo.Views;

namespace NordaVo.Views;

public partial class TransactionsTabContent : ContentView
{
	public TransactionsTabContent()
	{
		InitializeComponent();
	}
    /// <summary>
    /// Gets the main content scrollview
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// Gets the client policy details view model
    /// </summary>
    private ClientPolicyDetailsViewModel ClientPolicyDetailsVM => BindingContext as ClientPolicyDetailsViewModel ?? new ClientPolicyDetailsViewModel();

    /// <summary>
    /// Event fired when the content is scrolled
    /// </summary>
    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    /// <summary>
    /// Handles the content scrolled event
    /// </summary>
    /// <param name="sender">Object the sends the event</param>
    /// <param name="e">Event arguments</param>
    async void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        // Raised before the paging check so listeners see every scroll, even ones that trigger a
        // load.
        ContentScrolled?.Invoke(sender, e);

        // Load additional records if allowed
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
        {
            // Fires on every scroll event within 10 units of the bottom, so this can be called
            // repeatedly while near the end; the view model must ignore calls while a load is
            // running or when nothing is left.
            await ClientPolicyDetailsVM.FillNextTransactionsRecordSet();
        }
    }

    /// <summary>
    /// Event fired when the filter is tapped
    /// </summary>
    public event EventHandler FilterTapped;

    /// <summary>
    /// Handles the filter tapped event
    /// </summary>
    /// <param name="sender">Object the sends the event</param>
    /// <param name="e">Event arguments</param>
    private void OnFilterTapped(object sender, EventArgs e)
    {
        // Filtering is blocked while transactions load so the filter cannot change during a fetch.
        if (!ClientPolicyDetailsVM.IsTransactionsLoading)
        {
            FilterTapped?.Invoke(sender, e);
        }
    }
}
