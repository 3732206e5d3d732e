using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The case archive tab of an in-force policy: the messages of its new business case.
/// </summary>
public partial class CaseArchiveTabContent : ContentView
{
    public CaseArchiveTabContent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the tab's scroll view.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    private void OnContentScrolled(object sender, ScrolledEventArgs e) => ContentScrolled?.Invoke(sender, e);

    /// <summary>
    /// Opens the tapped message's thread.
    /// </summary>
    private void OnMessageTapped(object sender, TappedEventArgs e)
    {
        if (BindingContext is ClientPolicyDetailsViewModel viewModel && sender is BindableObject message && message.BindingContext is MessageDetails details)
        {
            viewModel.DisplaySelectedMessageThread(details);
        }
    }

    /// <summary>
    /// Scrolls to the newest message.
    /// </summary>
    public void ScrollToEnd() => scrollView.ScrollToAsync(0, scrollView.ContentSize.Height, false);
}
