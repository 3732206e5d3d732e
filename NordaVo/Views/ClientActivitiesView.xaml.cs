namespace NordaVo.Views;

/// <summary>
/// The client intelligence activities of one client.
/// </summary>
public partial class ClientActivitiesView : LoggedInBaseView
{
    public ClientActivitiesView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);
}
