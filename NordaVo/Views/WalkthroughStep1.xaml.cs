/*
 * Code-behind for a content view with compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WalkthroughStep1 : ContentView {
    public WalkthroughStep1() {
        // Without this call, the view shows none of its markup.
        InitializeComponent();
    }
}
