/*
 * Card code-behind: one tap toggles the detail section, and two others set daily or weekly
 * frequency on the tapped frame's bound item.
 */
using NordaVo.Models;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SummaryDigestNotificationsCard : ContentView
{
	public SummaryDigestNotificationsCard()
	{
		InitializeComponent();
	}

	void OnExpandCollapseTapped(object sender, EventArgs e)
	{
		seperator.IsVisible = !seperator.IsVisible;
		headerLayout.IsVisible = !headerLayout.IsVisible;
		detailsGrid.IsVisible = !detailsGrid.IsVisible;
		// Reads the already-flipped state, so the minus icon shows while details are open.
		expandCollapseIcon.Source = detailsGrid.IsVisible ? "minus_icon.png" : "plus_icon.png";
	}

	void OnDailyFrequencySelected(object sender, EventArgs e)
	{
		// Does nothing when the Frame's context isn't a NotificationItem.
		if (((Frame)sender).BindingContext is NotificationItem currentSMS)
		{
			currentSMS.Optin.Frequency = 1;
			currentSMS.Optin.IsDaily = true;
			currentSMS.Optin.IsWeekly = false;
		}
	}

	void OnWeeklyFrequencySelected(object sender, EventArgs e)
	{
		if (((Frame)sender).BindingContext is NotificationItem currentSMS)
		{
			// Weekly is stored as 2 and daily as 1, with the two flags set opposite.
			currentSMS.Optin.Frequency = 2;
			currentSMS.Optin.IsDaily = false;
			currentSMS.Optin.IsWeekly = true;
		}
	}
}
