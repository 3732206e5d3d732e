/*
 * Code-behind for a XAML content view whose only logic is loading its markup.
 */
namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class TransferCompanyItemLoading : ContentView
{
    public TransferCompanyItemLoading()
    {
        // Without this call, none of the XAML-defined children get created.
        InitializeComponent();
    }
}
