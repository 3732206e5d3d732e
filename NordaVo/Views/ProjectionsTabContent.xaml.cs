namespace NordaVo.Views;

/// <summary>
/// The guaranteed lifetime income projections tab of an in-force policy.
/// </summary>
public partial class ProjectionsTabContent : ContentView
{
    public ProjectionsTabContent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the tab's scroll view.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    private void OnContentScrolled(object sender, ScrolledEventArgs e) => ContentScrolled?.Invoke(sender, e);
}
