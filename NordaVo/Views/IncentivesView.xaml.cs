/*
 * Registers the page's scroll view with its base view and relays scroll events there.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class IncentivesView : LoggedInBaseView
{
    double prevScrollY;

    public IncentivesView()
    {
        InitializeComponent();

        CurrentPageScrollView = scrollView;
    }

    void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        // Keeps the returned offset to pass into the next scroll event.
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }
}
