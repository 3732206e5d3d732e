/*
 * A MAUI content view whose constructor builds its XAML-declared layout.
 */
using Microsoft.Maui.Controls;

namespace NordaVo.Views;

public partial class NBCaseTaskTemplate : ContentView
{

	public NBCaseTaskTemplate()
	{
		InitializeComponent();
	}
}
