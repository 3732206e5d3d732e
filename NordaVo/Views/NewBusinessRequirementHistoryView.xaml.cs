using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewBusinessRequirementHistoryView : LoggedInBaseView
{
    /// <summary>
    /// Last vertical offset from the previous scroll event; OnContentScrolled receives it and
    /// returns the value to keep, so the base view can compare the new position with it.
    /// </summary>
    double prevScrollY;

    public NewBusinessRequirementHistoryView()
    {
        // Must run before the assignment below, since scrollView exists only after the XAML loads.
        InitializeComponent();

        // Init Content Scroll View Sync Setup
        CurrentPageScrollView = scrollView;
    }

    /// <summary>
    /// Handle Scrolled Event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        // Start Syncing Child ScrollViews Scrolling With Content Scroll Container
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }
}
