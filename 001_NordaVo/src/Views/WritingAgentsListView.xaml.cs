namespace NordaVo.Views;

/// <summary>
/// The downline agents the agent can act for ("Switch Role"): choosing one acts for that agent.
/// </summary>
public partial class WritingAgentsListView : LoggedInBaseView
{
    public WritingAgentsListView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);

    private async void OnAgentTapped(object sender, TappedEventArgs e)
    {
        if (sender is BindableObject card && card.BindingContext is WritingAgent agent)
        {
            // The signed-in agent itself ends the acting for a downline agent.
            BusinessFacade.Instance.DownlineAgentUserId = agent.UserId == BusinessFacade.Instance.LoggedInAgentUserId ? null : agent.UserId;
            await CurrentViewModel.NavigateToMenuItemPage(PageName.Home);
        }
    }
}
