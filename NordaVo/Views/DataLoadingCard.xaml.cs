/*
 * Code-behind whose constructor only builds this view's XAML-declared content through
 * InitializeComponent.
 */
using NordaVo.Controls;

namespace NordaVo.Views;

public partial class DataLoadingCard : ContentView
{
	public DataLoadingCard()
	{
		InitializeComponent();
	}
}
