namespace NordaVo.Views;

/// <summary>
/// The allocations tab of an in-force policy: its funds, and the interest credited between two dates.
/// </summary>
public partial class AllocationsTabContent : ContentView
{
    public AllocationsTabContent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the tab's scroll view.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    private void OnContentScrolled(object sender, ScrolledEventArgs e) => ContentScrolled?.Invoke(sender, e);

    public event EventHandler StartDateClicked;

    public event EventHandler EndDateClicked;

    private void OnStartDateClicked(object sender, EventArgs e) => StartDateClicked?.Invoke(sender, e);

    private void OnEndDateClicked(object sender, EventArgs e) => EndDateClicked?.Invoke(sender, e);
}
