/*
 * Code-behind whose only job is building the view's XAML-declared layout.
 */
namespace NordaVo.Views;

public partial class GrossDetailsCardLoading : ContentView
{
	public GrossDetailsCardLoading()
	{
		// Without this call the XAML content is never created.
		InitializeComponent();
	}
}
