namespace NordaVo.Views;

/// <summary>
/// A message thread of a new business policy, with its reply entry.
/// </summary>
public partial class NBPolicyMessageThread : MessagePanel
{
    public NBPolicyMessageThread()
    {
        InitializeComponent();
    }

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
