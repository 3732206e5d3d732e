using NordaVo.Model;
using NordaVo.Utility;
using NordaVo.ViewModel;

namespace NordaVo.Views;

public partial class HomeView : LoggedInBaseView
{
    public HomeView(HomeViewModel viewModel)
    {
        // Set before InitializeComponent so XAML bindings resolve immediately against the view
        // model.
        BindingContext = viewModel;
        InitializeComponent();
    }
}
