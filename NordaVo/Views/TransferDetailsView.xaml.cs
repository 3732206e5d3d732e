namespace NordaVo.Views;

/// <summary>
/// One transfer: its details and comments, and the policy it leads to.
/// </summary>
public partial class TransferDetailsView : LoggedInBaseView
{
    public TransferDetailsView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);
}
