/*
 * Card view where a tap flips the separator, header and details grid, swapping the plus/minus icon
 * to match.
 */
using NordaVo.Controls;

namespace NordaVo.Views;
public partial class NotificationItemCard : ContentView
{	
	public NotificationItemCard()
	{
		InitializeComponent();
	}

    void OnExpandCollapseTapped(object sender, EventArgs e)
    {
        seperator.IsVisible = !seperator.IsVisible;		
        headerLayout.IsVisible = !headerLayout.IsVisible;
		detailsGrid.IsVisible = !detailsGrid.IsVisible;
		// Icon follows the details grid's new state: minus when shown, plus when hidden.
		expandCollapseIcon.Source = detailsGrid.IsVisible ? "minus_icon.png" : "plus_icon.png";
	}
}
