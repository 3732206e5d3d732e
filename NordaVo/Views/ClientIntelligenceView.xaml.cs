using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// Client intelligence: action items, bookmarks by category, and the activity feed with its filters.
/// </summary>
public partial class ClientIntelligenceView : LoggedInBaseView
{
    public ClientIntelligenceView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);

    private void OnExpandCollapseTapped(object sender, EventArgs e)
    {
        var viewModel = (ClientIntelligenceViewModel)BindingContext;
        viewModel.IsCIActionItemsExpanded = !viewModel.IsCIActionItemsExpanded;
        viewModel.ExpandCollapseActionItems();
    }
}
