/*
 * A MAUI content view whose interface comes entirely from its paired XAML markup.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace NordaVo.Views;

public partial class TransferItemLoading : ContentView
{
	public TransferItemLoading()
	{
		// Builds the XAML-declared elements, so they exist only after this call.
		InitializeComponent();
	}
}
