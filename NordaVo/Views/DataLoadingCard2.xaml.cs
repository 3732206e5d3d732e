/*
 * Code-behind for a second view; its constructor just runs InitializeComponent to build the XAML
 * layout.
 */
using NordaVo.Controls;
using System.CodeDom;

namespace NordaVo.Views;

public partial class DataLoadingCard2 : ContentView
{
	public DataLoadingCard2()
	{
		InitializeComponent();
	}
}
