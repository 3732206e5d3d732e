using NordaVo.Controls;
using NordaVo.ViewModels;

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

    /// <summary>
    /// Opens the case's menu: the banner's actions and the policy's documents.
    /// </summary>
    private void OnCaseMenuTapped(object sender, EventArgs e) => OpenContextMenu(string.Empty);

    /// <summary>
    /// Opens a requirement's menu: the download of its forms.
    /// </summary>
    private void OnRequirementMenuClicked(object sender, EventArgs e)
    {
        ((NewBusinessPolicyDetailsViewModel)BindingContext).formsUrl = ((NBPolicyRequirement)((BindableObject)sender).BindingContext).DocumentUrl;
        OpenContextMenu("Requirement");
    }

    private void OpenContextMenu(string context)
    {
        ((NewBusinessPolicyDetailsViewModel)BindingContext).SetContextMenu(context);
        overlay.IsVisible = true;
    }

    /// <summary>
    /// Acts on the tapped entry of the menu, which closes it.
    /// </summary>
    private void OnContextMenuItemTapped(object sender, EventArgs e) => ((NewBusinessPolicyDetailsViewModel)BindingContext).NBActionCommand.Execute(((CustomButton)sender).Text);

    private void OnRequirementUploadClicked(object sender, EventArgs e) => RequirementUploadClicked?.Invoke(sender, e);

    private void OnRequirementReplyClicked(object sender, EventArgs e) => RequirementReplyClicked?.Invoke(sender, e);
}
