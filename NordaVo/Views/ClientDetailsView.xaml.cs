/*
 * Shows one client, fetches more policy pages as the scroll nears the bottom, and opens a tapped
 * policy card's details.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// One client: the client's details and policies.
/// </summary>
public partial class ClientDetailsView : LoggedInBaseView
{
    public ClientDetailsView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private async void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        prevScrollY = OnContentScrolled(e, prevScrollY);
        // Fires within 10 units of the end. For example, content 2000 tall in an 800 tall view
        // triggers at ScrollY 1190 or more.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
            await ((ClientDetailsViewModel)BindingContext).FillNextPolicyInfoRecordSet();
    }

    private async void OnPolicyTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject card && card.BindingContext is InforcePolicyInformation policy)
        {
            await CurrentViewModel.Navigator.NavigateTo(PageName.ClientPolicyDetails, policy);
        }
    }
}
