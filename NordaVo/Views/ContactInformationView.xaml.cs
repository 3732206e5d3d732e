namespace NordaVo.Views;

/// <summary>
/// The agent's contact information: the mobile number, and the notifications that use it.
/// </summary>
public partial class ContactInformationView : LoggedInBaseView
{
    public ContactInformationView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);
}
