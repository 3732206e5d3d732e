/*
 * Code-behind for a content view whose layout is built from compiled XAML.
 */
namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewUserWalkthrough : ContentView
{
    public NewUserWalkthrough()
    {
        InitializeComponent();
    }
}
