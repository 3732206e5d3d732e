/*
 * Implements a date picker whose single view switches between a day grid for one month, a
 * twelve-month grid and a sixteen-year grid. OpenCalendar must run first: it copies SelectedDate
 * into currentDate, the date being browsed, and into currentSelectedDate, the pending pick, then
 * shows the day grid. Tapping the header climbs from days to months to years, tapping a cell goes
 * back down, and the arrows page within the grid that is showing. Each Set…Layout method fills a
 * cell list, sets currentSelection and rewrites the header. Only OnDoneTapped writes the pending
 * pick back to SelectedDate.
 */
using NordaVo.Models;
using System.CodeDom.Compiler;

namespace NordaVo.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomCalendar : ContentView
{
	/// <summary>
	/// Raised with the parameter "DONE" after Done commits the pick, and with an empty parameter
	/// from the close tap, which leaves SelectedDate unchanged.
	/// </summary>
	public event EventHandler<TappedEventArgs> CloseCalendarTapped;

	/// <summary>
	/// Occurs when the left or right arrow moves the calendar to another page.
	/// </summary>
	public event EventHandler LeftRightClicked;

	/// <summary>
	/// The grid that is showing; arrows, header taps and cell taps each branch on it.
	/// </summary>
	enum CalendarSelection
	{
		Day,
		Month,
		Year
	}

	/// <summary>
	/// First year of the sixteen-year page.
	/// </summary>
	int startYear;

	DateTime currentDate;

	/// <summary>
	/// The day picked in the grid; it reaches SelectedDate only through OnDoneTapped.
	/// </summary>
	DateTime currentSelectedDate;

	CalendarSelection currentSelection = CalendarSelection.Day;

	List<CalendarCell> daysList;

	List<CalendarCell> yearsList;

	/// <summary>
	/// Starts on Sunday to match DayOfWeek, where Sunday is 0, which SetDaySelectionLayout uses to
	/// count leading cells.
	/// </summary>
	private readonly List<CalendarCell> weeksList = new()
    {
		new CalendarCell { Text = "SUN" },
		new CalendarCell { Text = "MON" },
		new CalendarCell { Text = "TUE" },
		new CalendarCell { Text = "WED" },
		new CalendarCell { Text = "THU" },
		new CalendarCell { Text = "FRI" },
		new CalendarCell { Text = "SAT" },
    };

	/// <summary>
	/// Sixteen entries, the same count as a year page: twelve months plus four disabled ones.
	/// </summary>
	private readonly List<CalendarCell> monthsList = new()
    {
		new CalendarCell { Text = "JAN" },
		new CalendarCell { Text = "FEB" },
		new CalendarCell { Text = "MAR" },
		new CalendarCell { Text = "APR" },
		new CalendarCell { Text = "MAY" },
		new CalendarCell { Text = "JUN" },
		new CalendarCell { Text = "JUL" },
		new CalendarCell { Text = "AUG" },
		new CalendarCell { Text = "SEP" },
		new CalendarCell { Text = "OCT" },
		new CalendarCell { Text = "NOV" },
		new CalendarCell { Text = "DEC" },
		new CalendarCell { Text = "JAN",IsDisabled=true },
		new CalendarCell { Text = "FEB",IsDisabled=true },
		new CalendarCell { Text = "MAR",IsDisabled=true },
		new CalendarCell { Text = "APR",IsDisabled=true },
	};

	public string CalendarTitle
	{
		get => (string)GetValue(CalendarTitleProperty);
		set => SetValue(CalendarTitleProperty, value);
	}

	public DateTime SelectedDate
	{
		get => (DateTime)(GetValue(SelectedDateProperty));
		set => SetValue(SelectedDateProperty, value);
	}

	public CustomCalendar()
	{
		InitializeComponent();
	}

	protected override void OnPropertyChanged(string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);

		if (propertyName == nameof(CalendarTitle))
		{
			titleLabel.Text = CalendarTitle;
		}
	}

	public void OpenCalendar()
	{
		currentDate = currentSelectedDate = SelectedDate;

        weeksHeader.IsVisible = daySelection.IsVisible = true;
        yearMonthSelection.IsVisible = false;

        weeksHeader.ItemsSource = weeksList;

        SetDaySelectionLayout();
    }

	void OnLeftButtonTapped(object sender, EventArgs e)
	{
		LeftRightNavigation(true);
	}

    void OnRightButtonTapped(object sender, EventArgs e)
    {
        LeftRightNavigation(false);
    }

    void LeftRightNavigation(bool isLeft)
    {
        switch (currentSelection)
        {
            case CalendarSelection.Year:
                // One page of sixteen years, e.g. a page starting at 2024 moves to 2008 or 2040.
                startYear = isLeft ? startYear -= 16 : startYear += 16;
                SetYearSelectionLayout();
                break;
            case CalendarSelection.Month:
                // Only the year and header change; the month list is reused, so its highlight
                // still follows SelectedDate.
                currentDate = isLeft ? currentDate.AddYears(-1) : currentDate.AddYears(1);
                headerLabel.Text = currentDate.Year.ToString();
                break;
            case CalendarSelection.Day:
                currentDate = isLeft ? currentDate.AddMonths(-1) : currentDate.AddMonths(1);
                SetDaySelectionLayout();
                break;
            default:
                break;
        }

        LeftRightClicked?.Invoke(this, EventArgs.Empty);
    }

    private void OnCellSelected(object sender, EventArgs e)
    {
        if (sender is not CustomCalendarCell calendarCell)
        {
            return;
        }
        if (calendarCell.BindingContext is not CalendarCell selectedItem)
        {
            return;
        }
		// Placeholder until a case assigns the list whose highlight is updated at the end.
		List<CalendarCell> currentList = new();
        switch (currentSelection)
        {
            case CalendarSelection.Year:
                currentList = yearsList;
                short changeYear = Convert.ToInt16(selectedItem.Text);
                // Keeps month and day, e.g. 15 Mar 2024 with 2031 tapped gives AddYears(7);
                // AddYears turns 29 Feb into 28 Feb in a non-leap year.
                currentDate = currentDate.AddYears(changeYear - currentDate.Year);
                SetMonthSelectionLayout();
                break;
            case CalendarSelection.Month:
                currentList = monthsList;
                // Position plus one is the month number; any of the four trailing cells would give
                // 13 to 16, so AddMonths carries into the next year.
                int changeMonth = currentList.IndexOf(selectedItem) + 1;
                currentDate = currentDate.AddMonths(changeMonth - currentDate.Month);

                weeksHeader.IsVisible = daySelection.IsVisible = true;
                yearMonthSelection.IsVisible = false;
                SetDaySelectionLayout();
                // Another month shows, as after the arrows.
                LeftRightClicked?.Invoke(this, EventArgs.Empty);
                break;
            case CalendarSelection.Day:
                short changeDay = Convert.ToInt16(selectedItem.Text);
                if (selectedItem.IsDisabled)
                {
                    // A disabled cell belongs to the neighbouring month: numbers above 20 come
                    // from the previous month's tail, smaller ones from the next month's head.
                    currentDate = currentDate.AddMonths(changeDay > 20 ? -1 : 1);
                }
                // Sets the day by offset, e.g. 15 Mar with a disabled "28" tapped: AddMonths(-1)
                // gives 15 Feb, then AddDays(13) gives 28 Feb.
                currentDate = currentSelectedDate = currentDate.AddDays(changeDay - currentDate.Day);

                if (selectedItem.IsDisabled)
                {
                    SetDaySelectionLayout();
                }

                // Assigned after the rebuild so the highlight below lands on the new daysList, not
                // the discarded one.
                currentList = daysList;
                break;
        }

        // Matches by text and skips disabled cells, so a "3" taken from the next month never
        // lights the current month's 3.
        currentList.ForEach(item => item.IsSelected = !item.IsDisabled && item.Text == selectedItem.Text);
    }

    private void OnHeaderTapped(object sender, EventArgs e)
    {
        switch (currentSelection)
        {
            case CalendarSelection.Day:
                SetMonthSelectionLayout();

                weeksHeader.IsVisible = daySelection.IsVisible = false;
                yearMonthSelection.IsVisible = true;

                break;
            case CalendarSelection.Month:
                // The year page starts at the browsed year.
                startYear = currentDate.Year;
                SetYearSelectionLayout();
                break;
            default:
                break;
        }
    }

    void SetDaySelectionLayout()
    {
        daysList = new();

        // Number of leading cells from the previous month, the weekday of the 1st, e.g. 0 when the
        // month starts on Sunday.
        int firstWeekofMonth = (int)currentDate.AddDays(1 - currentDate.Day).DayOfWeek + 1 - 1;
        int lastMonth = currentDate.Month == 1 ? 12 : currentDate.Month - 1;
        int daysInLastMonth = lastMonth == 12 ? 31 : DateTime.DaysInMonth(currentDate.Year, lastMonth);
        for (int i = 0; i < firstWeekofMonth; i++)
        {
            // Inserting at the front while counting down leaves them ascending, e.g. for March
            // 2024, starting on Friday: 25, 26, 27, 28, 29.
            daysList.Insert(0, new CalendarCell
            {
                Text = (daysInLastMonth - i).ToString(),
                IsDisabled = true
            });
        }

        int daysInMonth = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);
        for (int i = 1; i <= daysInMonth; i++)
        {
            CalendarCell item = new()
            {
                Text = i.ToString(),
                IsSelected = i == currentDate.Day && currentDate == currentSelectedDate.Date
            };
            daysList.Add(item);
        }

        // Pads the last row, e.g. 5 leading days plus 31 makes 36 cells, so 6 next-month cells
        // bring it to 42; when the count is already a multiple of 7 the result is 7 and nothing is
        // added.
        int lastWeekofMonth = 7 - (daysList.Count % 7);
        if (lastWeekofMonth < 7)
        {
            for (int i = 1; i <= lastWeekofMonth; i++)
            {
                daysList.Add(new CalendarCell
                {
                    Text = i.ToString(),
                    IsDisabled = true
                });
            }
        }

        // The count is now 28, 35 or 42; the cases below add rows so every month shows 42 cells,
        // six weeks.
        int weeksInMonth = daysList.Count / 7;
        switch (weeksInMonth)
        {
            case 4:
                for (int i = 1; i < 15; i++)
                {
                    daysList.Add(new CalendarCell
                    {
                        Text = i.ToString(),
                        IsDisabled = true
                    });
                }
                break;
            case 5:
                var lastDay = daysList[^1];
                short lastDayInMonth = Convert.ToInt16(lastDay.Text);
                // The last cell is either a trailing pad of at most 6 or a month end of at least
                // 28, so below 8 means continue the pads, otherwise start at 1.
                var nextMonthStartsOn = lastDayInMonth < 8 ? lastDayInMonth + 1 : 1;

                for (int i = nextMonthStartsOn; i < nextMonthStartsOn+7; i++)
                {
                    daysList.Add(new CalendarCell
                    {
                        Text = i.ToString(),
                        IsDisabled = true
                    });
                }
                break;
        }

        daySelection.ItemsSource = daysList;
        currentSelection = CalendarSelection.Day;
        headerLabel.Text = currentDate.ToString("MMMM yyyy");
    }

    void SetMonthSelectionLayout()
    {
        monthsList.ForEach(item => item.IsSelected = false);
        // The highlight follows the committed SelectedDate, not the browsed or pending date.
        monthsList[SelectedDate.Month-1].IsSelected = true;

        yearMonthSelection.ItemsSource = monthsList;
        currentSelection = CalendarSelection.Month;
        headerLabel.Text = currentDate.Year.ToString();
    }

    void SetYearSelectionLayout()
    {
        yearsList = new();

        for (int i = 0; i < 16; i++)
        {
            CalendarCell item = new()
            {
                Text = (startYear + i).ToString(),
                IsSelected = startYear + i == SelectedDate.Year
            };
            yearsList.Add(item);
        }

        yearMonthSelection.ItemsSource = yearsList;
        currentSelection = CalendarSelection.Year;
        // Shows the page range, e.g. "2024 - 2039".
        headerLabel.Text = $"{startYear} - {startYear + 15}";
    }

    private void OnCloseTapped(object sender, EventArgs e)
    {
        CloseCalendarTapped?.Invoke(sender, new TappedEventArgs(""));
    }

    private void OnDoneTapped(object sender, EventArgs e)
    {
        // Commits the pending pick; closing without Done discards it, since OpenCalendar reloads
        // from SelectedDate.
        SelectedDate = currentSelectedDate;

        CloseCalendarTapped?.Invoke(sender, new TappedEventArgs("DONE"));
    }
}
