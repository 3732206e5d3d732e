/*
 * Content view with no logic of its own; InitializeComponent builds its layout from XAML markup.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class GLIRProjectionsBarChart : ContentView
{
	public GLIRProjectionsBarChart()
	{
		InitializeComponent();
	}
}
