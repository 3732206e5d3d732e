namespace NordaVo.Views;

/// <summary>
/// A new message of a new business policy.
/// </summary>
public partial class NewMessageLayout : ContentView
{
    public NewMessageLayout()
    {
        InitializeComponent();
    }

    public event EventHandler CloseTapped;

    public event EventHandler MessageEntryAttachIconClicked;

    public event EventHandler MessageEntrySendIconClicked;

    public void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(sender, e);

    private void OnAttachIconClicked(object sender, EventArgs e) => MessageEntryAttachIconClicked?.Invoke(sender, e);

    private void OnSendIconClicked(object sender, EventArgs e) => MessageEntrySendIconClicked?.Invoke(sender, e);

    /// <summary>
    /// Puts the focus on the message entry.
    /// </summary>
    public Task FocusNewMessageEntry()
    {
        messageEditor.Focus();
        return Task.CompletedTask;
    }
}
