/*
 * Code-behind for a MAUI content view with build-time compiled XAML; it only loads that markup.
 */
using NordaVo.Models;
using NordaVo.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncentiveCreditInfoCardTemplate : ContentView
    {
        public IncentiveCreditInfoCardTemplate()
        {
            // Creates the XAML-declared controls; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
