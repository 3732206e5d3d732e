/*
 * Loads the next set of gross detail records from the bound view model whenever the page is
 * scrolled near the bottom of its content.
 */
namespace NordaVo.Views;

public partial class CommissionGrossDetailsView : LoggedInBaseView
{
    double prevScrollY;

    public CommissionGrossDetailsView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    async void OnPageScrolled(Object sender, ScrolledEventArgs e)
    {
        prevScrollY = OnContentScrolled(e, prevScrollY);
        // The bottom sits at ContentSize.Height minus Height, so content 1000 high in a 600
        // viewport triggers from ScrollY 390.
        if (scrollView.ScrollY >= scrollView.ContentSize.Height - scrollView.Height - 10)
        {
            var model = BindingContext as NordaVo.ViewModels.CommissionGrossDetailsViewModel;
            if (model != null)
            {
                await model.FillNextGrossDetailsRecordSet();
            }
        }
    }
}
