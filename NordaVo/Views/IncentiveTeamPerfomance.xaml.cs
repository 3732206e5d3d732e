/*
 * Code-behind whose constructor just builds the view from its XAML.
 */
namespace NordaVo.Views;

public partial class IncentiveTeamPerfomance
{
	public IncentiveTeamPerfomance()
	{
		InitializeComponent();
	}
}
