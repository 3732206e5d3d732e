namespace NordaVo.Views;

/// <summary>
/// The overview tab of a new business policy: delivery banner, case tracker, summary and requirements.
/// </summary>
public partial class NBPolicyOverviewTabContent : ContentView
{
    public NBPolicyOverviewTabContent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the tab's scroll view.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    private void OnContentScrolled(object sender, ScrolledEventArgs e) => ContentScrolled?.Invoke(sender, e);

    public event EventHandler RequirementUploadClicked;

    public event EventHandler RequirementReplyClicked;

    /// <summary>
    /// Closes the open context menu.
    /// </summary>
    public void OnOverlayTapped(object sender, EventArgs e) => overlay.IsVisible = false;

    private void OnRequirementUploadClicked(object sender, EventArgs e) => RequirementUploadClicked?.Invoke(sender, e);

    private void OnRequirementReplyClicked(object sender, EventArgs e) => RequirementReplyClicked?.Invoke(sender, e);
}
