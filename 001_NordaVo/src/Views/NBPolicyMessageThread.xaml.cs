namespace NordaVo.Views;

/// <summary>
/// A message thread of a new business policy, with its reply entry.
/// </summary>
public partial class NBPolicyMessageThread : ContentView
{
    public NBPolicyMessageThread()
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
    /// Scrolls to the newest message.
    /// </summary>
    public Task ScrollToEnd() => scrollView.ScrollToAsync(0, scrollView.ContentSize.Height, false);

    /// <summary>
    /// Puts the focus on the reply entry.
    /// </summary>
    public Task FocusMessageReplyEntry()
    {
        messageEditor.Focus();
        return Task.CompletedTask;
    }
}
