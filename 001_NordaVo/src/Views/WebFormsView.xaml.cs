using System.ComponentModel;
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// A web form of the portal: the quick quote or the e-application.
/// </summary>
public partial class WebFormsView : LoggedInBaseView
{
    public WebFormsView()
    {
        InitializeComponent();
    }

    public override void InitializeControls()
    {
        base.InitializeControls();
        CurrentViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    private async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The page goes back inside the form before leaving the screen.
        if (e.PropertyName == nameof(BaseViewModel.NavigateBack) && CurrentViewModel.NavigateBack)
        {
            CurrentViewModel.NavigateBack = false;
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                await CurrentViewModel.Navigator.NavigateBack();
            }
        }
    }
}
