using NordaVo.ViewModels;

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
            await ActFor(agent.UserId);
        }
    }

    /// <summary>
    /// The signed-in agent's own line ends the acting for a downline agent.
    /// </summary>
    private async void OnOwnBusinessTapped(object sender, TappedEventArgs e) => await ActFor(BusinessFacade.Instance.LoggedInAgentUserId);

    private async Task ActFor(string userId)
    {
        BusinessFacade.Instance.DownlineAgentUserId = userId == BusinessFacade.Instance.LoggedInAgentUserId ? null : userId;
        await CurrentViewModel.NavigateToMenuItemPage(PageName.Home);
    }

    /// <summary>
    /// Searches the agents as the text changes; no text shows them all again.
    /// </summary>
    private async void OnAgentSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        var viewModel = (WritingAgentsListViewModel)BindingContext;
        viewModel.IsEmptySearchResults = false;
        if (string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            viewModel.ResetAgentList();
        }
        else
        {
            await viewModel.FillPageData();
        }
    }
}
