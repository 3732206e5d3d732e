/*
 * Lists clients, fetches more pages as the scroll nears the bottom, and opens a tapped client
 * through the view model.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The agent's clients, paged, with their search and filters.
/// </summary>
public partial class ClientInformationView : LoggedInBaseView
{
    public ClientInformationView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private async void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        prevScrollY = OnContentScrolled(e, prevScrollY);
        // Fires within 10 units of the end. For example, content 3000 tall in a 900 tall view
        // triggers at ScrollY 2090 or more.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
            await ((ClientInformationViewModel)BindingContext).FillNextClientInfoRecordSet();
    }

    private async void OnClientTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject card && card.BindingContext is ClientInformation client)
        {
            await ((ClientInformationViewModel)BindingContext).NavigateToClientInfoDetails(client);
        }
    }
}
