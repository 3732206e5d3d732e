/*
 * A MAUI content view whose layout is built from XAML compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransferItemTemplate : ContentView
{
	public TransferItemTemplate()
	{
		// Creates the XAML-declared elements, which do not exist until this call.
		InitializeComponent();
	}
}
