/*
 * Code-behind for a content view whose XAML markup is compiled at build time.
 */
using System.Runtime.CompilerServices;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransferCompanyItemTemplate : ContentView
{
    public TransferCompanyItemTemplate()
    {
        // Builds the child elements declared in the view's XAML.
        InitializeComponent();
    }
}
