namespace NordaVo.Views;

/// <summary>
/// The case communication tab of a new business policy that is not managed in the new system.
/// </summary>
public partial class NBCaseCommunicationTabContent : ContentView
{
    public NBCaseCommunicationTabContent()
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
