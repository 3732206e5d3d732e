namespace NordaVo.Views;

/// <summary>
/// The documents to upload to a new business policy, with their message.
/// </summary>
public partial class NBPolicyUploadDetails : ContentView
{
    public NBPolicyUploadDetails()
    {
        InitializeComponent();
    }

    public event EventHandler CloseTapped;

    public event EventHandler MessageEntryAttachIconClicked;

    public event EventHandler MessageEntrySendIconClicked;

    public void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(sender, e);

    private void OnAttachIconClicked(object sender, EventArgs e) => MessageEntryAttachIconClicked?.Invoke(sender, e);

    private void OnSendIconClicked(object sender, EventArgs e) => MessageEntrySendIconClicked?.Invoke(sender, e);
}
