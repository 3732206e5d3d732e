using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The messages tab of a new business policy, with its message entry.
/// </summary>
public partial class NBPolicyMessagesTabContent : ContentView
{
    public NBPolicyMessagesTabContent()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the tab's scroll view.
    /// </summary>
    public ScrollView ContentScrollView => scrollView;

    /// <summary>
    /// Scrolls to the newest message.
    /// </summary>
    public void ScrollToEnd(bool animated) => scrollView.ScrollToAsync(0, scrollView.ContentSize.Height, animated);

    /// <summary>
    /// Shows the message topics.
    /// </summary>
    public Task ExpandMessageCategoryLayout(object sender)
    {
        messageCategoryLayout.IsVisible = true;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Hides the message topics.
    /// </summary>
    public void CollapseMessageCategoryLayout() => messageCategoryLayout.IsVisible = false;

    /// <summary>
    /// Opens the tapped message's thread.
    /// </summary>
    private void OnMessageTapped(object sender, TappedEventArgs e)
    {
        if (BindingContext is NewBusinessPolicyDetailsViewModel viewModel && sender is BindableObject message && message.BindingContext is MessageDetails details)
        {
            viewModel.DisplaySelectedMessageThread(details, false);
        }
    }

    /// <summary>
    /// A topic with subtopics lists them, none chosen yet; a final topic opens its thread, or a new message about it.
    /// </summary>
    private void OnTopicSelected(object sender, EventArgs e)
    {
        var picker = (Picker)sender;
        if (BindingContext is not NewBusinessPolicyDetailsViewModel viewModel || picker.SelectedItem is not string topic)
        {
            return;
        }

        if (viewModel.FillSecondaryMessageCategoryList(topic))
        {
            // Once this selection is done, so that each subtopic can be chosen.
            picker.Dispatcher.Dispatch(() => picker.SelectedIndex = -1);
        }
        else
        {
            viewModel.SetupNewMessageEntryLayout(topic);
        }
    }

    private async void OnSendTapped(object sender, EventArgs e)
    {
        if (BindingContext is NewBusinessPolicyDetailsViewModel viewModel)
        {
            await viewModel.SendMessage();
        }
    }
}
