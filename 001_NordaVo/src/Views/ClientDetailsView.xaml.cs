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

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);

    private async void OnPolicyTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject card && card.BindingContext is InforcePolicyInformation policy)
        {
            await CurrentViewModel.Navigator.NavigateTo(PageName.ClientPolicyDetails, policy);
        }
    }
}
