/*
 * Code-behind for an upgrade popup view that only loads its XAML.
 */
namespace NordaVo.Views;

public partial class AppUpgradePopup : PopupBaseView
{
	public AppUpgradePopup()
	{
		InitializeComponent();
	}
}
