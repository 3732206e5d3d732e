namespace NordaVo.Views;

/// <summary>
/// A new message of a new business policy.
/// </summary>
public partial class NewMessageLayout : MessagePanel
{
    public NewMessageLayout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Puts the focus on the message entry.
    /// </summary>
    public Task FocusNewMessageEntry()
    {
        messageEditor.Focus();
        return Task.CompletedTask;
    }
}
