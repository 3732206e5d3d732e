/*
 * A MAUI content view whose layout comes from XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewsFeedLoading : ContentView
{
	public NewsFeedLoading()
	{
		// Builds the XAML-declared elements; named elements stay null until this runs.
		InitializeComponent();
	}
}
