/*
 * A MAUI content view whose visual content is declared in build-time-compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NBPolicyCardLoading : ContentView
{
    public NBPolicyCardLoading()
    {
        // Builds the XAML-declared children; without this call the view shows nothing.
        InitializeComponent();
    }
}
