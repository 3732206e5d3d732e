/*
 * Declares a XAML-compiled content view whose constructor only builds its markup.
 */
namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CIActivityCardLoading : ContentView
{
    public CIActivityCardLoading()
    {
        InitializeComponent();
    }
}
