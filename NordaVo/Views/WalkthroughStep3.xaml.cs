/*
 * A MAUI content view whose layout comes from its compiled XAML, loaded when constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughStep3 : ContentView
    {
        public WalkthroughStep3()
        {
            // Builds the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
