using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

/// <summary>
/// Loading/placeholder state for the gross summary card.
/// Shows animated shimmer placeholders instead of actual content.
/// </summary>
public partial class GrossSummaryCardLoading : ContentView
{
	/// <summary>
	/// Placeholders bind Animate to the inherited BindingContext, so the parent's context must
	/// expose Animate.
	/// </summary>
	public GrossSummaryCardLoading()
	{
		InitializeComponent();
	}
}
