/*
 * Code-behind for a reusable card view whose layout comes from compiled XAML.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PolicyCardTemplate : ContentView
{
    public PolicyCardTemplate()
    {
        InitializeComponent();
    }
}
