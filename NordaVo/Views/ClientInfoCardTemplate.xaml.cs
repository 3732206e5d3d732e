/*
 * Code-behind for a MAUI content view whose XAML layout is compiled at build time.
 */
namespace NordaVo.Views;

[global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class ClientInfoCardTemplate : global::Microsoft.Maui.Controls.ContentView
{
	public ClientInfoCardTemplate()
	{
		// Builds the XAML-defined content; named child elements exist only after this call.
		InitializeComponent();
	}
}
