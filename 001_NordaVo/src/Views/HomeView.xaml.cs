using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class HomeView : LoggedInBaseView
{
    public HomeView()
    {
        InitializeComponent();
    }
}
