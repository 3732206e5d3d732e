/*
 * Code-behind for a MAUI view whose layout is defined in compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MELLELIABlogCardLoading : ContentView
    {
        public MELLELIABlogCardLoading()
        {
            // Builds the XAML-declared content; without it the view stays empty.
            this.InitializeComponent();
        }
    }
}
