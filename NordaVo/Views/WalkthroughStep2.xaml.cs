/*
 * Code-behind for a content view with compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WalkthroughStep2 : ContentView {
    public WalkthroughStep2() {
        // Builds the elements declared in markup; without it the view is empty.
        InitializeComponent();
    }
}
