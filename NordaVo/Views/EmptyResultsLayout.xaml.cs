/*
 * A MAUI content view whose visuals come entirely from its build-compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyResultsLayout : ContentView
    {
        public EmptyResultsLayout()
        {
            // Without this call, the XAML-defined children are never created.
            InitializeComponent();
        }
    }
}
