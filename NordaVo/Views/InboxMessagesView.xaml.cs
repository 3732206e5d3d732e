/*
 * Hands the scroll view to the base page and, when the user scrolls within 10 units of the bottom,
 * asks the inbox view model to load the next set of records.
 */
using Microsoft.Maui.Controls;
using NordaVo.ViewModels;
using System.Runtime.CompilerServices;

namespace NordaVo.Views;

public partial class InboxMessagesView : LoggedInBaseView
{
    public InboxMessagesView()
	{
		InitializeComponent();
        CurrentPageScrollView = scrollView;
    }
    double prevScrollY;

    private async void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        prevScrollY = OnContentScrolled(e, prevScrollY);

        // For example, with content 1000 high and a view 600 high, loading starts once ScrollY
        // reaches 390.
        if (scrollView.ScrollY >= (scrollView.ContentSize.Height - scrollView.Height -10))
        {
            if (BindingContext is InboxMessagesViewModel)
                await ((InboxMessagesViewModel)BindingContext).FillNextInboxRecordSet();
        }
    }
}
