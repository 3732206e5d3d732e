using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// A requirement of a new business policy, with its upload and reply.
/// </summary>
public partial class NBPolicyRequirementTemplate : ContentView
{
    public NBPolicyRequirementTemplate()
    {
        InitializeComponent();
    }

    public event EventHandler UploadClicked;

    public event EventHandler ReplyClicked;

    private void OnUploadTapped(object sender, EventArgs e) => UploadClicked?.Invoke(this, e);

    private void OnReplyTapped(object sender, EventArgs e) => ReplyClicked?.Invoke(this, e);

    public event EventHandler MenuClicked;

    private void OnMenuTapped(object sender, EventArgs e) => MenuClicked?.Invoke(this, e);

    /// <summary>
    /// Opens the requirement's status history.
    /// </summary>
    private async void OnHistoryTapped(object sender, EventArgs e) =>
        await ((NewBusinessPolicyDetailsViewModel)Parent.BindingContext).ViewRequirementStatusHistory((NBPolicyRequirement)BindingContext);
}
