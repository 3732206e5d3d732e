
/*
 * Code-behind for a ContentView whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
namespace NordaVo.Views;

public partial class IncentiveCardLoading : ContentView
{
	public IncentiveCardLoading()
	{
		InitializeComponent();
	}
}
