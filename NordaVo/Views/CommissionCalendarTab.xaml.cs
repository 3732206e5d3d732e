using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class CommissionCalendarTab : ContentView
{
	public ScrollView ContentScrollView => scrollView;
	public CommissionCalendarTab()
	{
		InitializeComponent();
        // Selection is set before OpenCalendar so the calendar opens on today's month; swapping
        // the order would open it without a selected date.
        calendar.SelectedDate = DateTime.Today.Date;
        calendar.OpenCalendar();
    }

    public event EventHandler<ScrolledEventArgs>? ContentScrolled;
    private void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        // Forwards scroll position so the hosting page can react to this tab's scrolling.
        ContentScrolled?.Invoke(sender, e);
    }

    public NordaVo.Controls.CustomCalendar Calendar => calendar;
    
    public event EventHandler? CommissionCalendarMonthChanged;
    private void OnCalendarMonthChanged(object? sender, EventArgs e)
    {
        // The arrows and a month picked from the header change the month; the host reloads marks.
        CommissionCalendarMonthChanged?.Invoke(sender, e);
    }

}
