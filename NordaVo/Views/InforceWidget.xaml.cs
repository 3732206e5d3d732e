/*
 * MAUI content view whose child elements come from compiled XAML markup.
 */
using Microsoft.Maui.Controls.Xaml;
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InforceWidget : ContentView
{
	public InforceWidget()
	{
		// Creates the markup-defined elements; without it the view stays empty.
		InitializeComponent();
	}
}
