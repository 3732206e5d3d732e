namespace NordaVo.Views;

/// <summary>
/// A panel of the new business policy page with a message entry: it tells when it is closed and when the
/// entry's attach or send icon is clicked.
/// </summary>
public class MessagePanel : ContentView
{
    public event EventHandler CloseTapped;

    public event EventHandler MessageEntryAttachIconClicked;

    public event EventHandler MessageEntrySendIconClicked;

    public void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(sender, e);

    protected void OnAttachIconClicked(object sender, EventArgs e) => MessageEntryAttachIconClicked?.Invoke(sender, e);

    protected void OnSendIconClicked(object sender, EventArgs e) => MessageEntrySendIconClicked?.Invoke(sender, e);
}
