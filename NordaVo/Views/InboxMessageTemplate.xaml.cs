using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// One inbox message; a tap opens the messages of its policy, or marks them read.
/// </summary>
public partial class InboxMessageTemplate : ContentView
{
    public InboxMessageTemplate()
    {
        InitializeComponent();
    }

    private void OnMarkAsReadTapped(object sender, TappedEventArgs e)
    {
        if (BindingContext is InboxMessage message && Parent?.Parent?.BindingContext is InboxMessagesViewModel viewModel)
            viewModel.MarkMessageAsRead(message);
    }

    private async void OnMessageTapped(object sender, TappedEventArgs e)
    {
        if (BindingContext is InboxMessage message && Parent?.Parent?.BindingContext is InboxMessagesViewModel viewModel)
            await viewModel.NavigateToNBMessages(message.PolicyDetails);
    }
}
