/*
 * Hands the page's scroll view to the base class and passes each scroll event, with the last
 * stored offset, to OnContentScrolled.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class PreferencesView : LoggedInBaseView {
    double prevScrollY;
    public PreferencesView() {
        InitializeComponent();

        CurrentPageScrollView = scrollView;
    }

    void OnPageScrolled(object sender, ScrolledEventArgs e) {
        // The returned value is stored and passed back in on the next scroll event.
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }
}
