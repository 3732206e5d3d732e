namespace NordaVo.Views;

/// <summary>
/// A message thread of the case archive.
/// </summary>
public partial class CaseMessageThread : ContentView
{
    public CaseMessageThread()
    {
        InitializeComponent();
    }

    public event EventHandler CloseTapped;

    /// <summary>
    /// Scrolls to the newest message.
    /// </summary>
    public void ScrollToEnd() => scrollView.ScrollToAsync(0, scrollView.ContentSize.Height, false);

    private void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(sender, e);
}
