namespace NordaVo.Views;

/// <summary>
/// The Diamond Club widget of the home page: how to reach the club.
/// </summary>
public partial class DiamondClubWidget : ContentView
{
    public DiamondClubWidget()
    {
        InitializeComponent();
    }
}
