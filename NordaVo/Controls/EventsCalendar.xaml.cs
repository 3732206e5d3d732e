/*
 * Builds a month grid of day cells for a calendar view, marking the selected day, today and days
 * that have events, and reports month changes and day taps to its host through two events.
 * SetCalendarMonth and a cell tap both set currentDate and selectedDate, then
 * SetDaySelectionLayout rebuilds the grid from them. The arrow handlers only move currentDate and
 * raise CalendarMonthChanged; they do not rebuild the grid. The grid is padded with disabled cells
 * from the neighbouring months to six full weeks.
 */
using NordaVo.Models;
using NordaVo.Utilities;
using System;
using System.Collections.Generic;

namespace NordaVo.Controls;

public partial class EventsCalendar : ContentView
{
    DateTime currentDate;
    DateTime selectedDate;
    List<string> currentMonthEventDaysList;
    List<CalendarCell> daysList;
    public EventsCalendar()
    {
        InitializeComponent();

        // Headers start on Sunday to match DayOfWeek numbering, where Sunday is 0, which the grid
        // uses to place day 1.
        weeksHeader.ItemsSource = new List<string>() { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };
    }

    public event EventHandler<DateTime> CalendarMonthChanged;
    private void OnLeftButtonTapped(object sender, EventArgs e)
    {
        // Paging back stops at the current month, so earlier months can't be reached from the left
        // arrow.
        if (currentDate.Year == DateTime.Today.Year && currentDate.Month == DateTime.Today.Month)    //passed month
            return;

        currentDate = currentDate.AddMonths(-1);
        CalendarMonthChanged?.Invoke(sender, currentDate);
    }
    private void OnRightButtonTapped(object sender, EventArgs e)
    {
        currentDate = currentDate.AddMonths(1);
        CalendarMonthChanged?.Invoke(sender, currentDate);
    }

    public event EventHandler<DateTime> CalendarDateSelected;
    private void OnCellSelected(object sender, EventArgs e)
    {
        if (sender is not EventsCalendarCell eventsCell)
            return;

        if (eventsCell.BindingContext is not CalendarCell selectedCell || selectedCell.IsDisabled)
            return;

        // Disabled cells were rejected above, so the text is a day of the shown month. That day
        // replaces the day part of currentDate: for March 10 and a tap on 25, AddDays(15) gives
        // March 25.
        short calendarDay = Convert.ToInt16(selectedCell.Text);

        //to keep the selection, we store the last selected day in the variable and set the currentDate accordingly
        currentDate = selectedDate = currentDate.AddDays(calendarDay - currentDate.Day);

        SetDaySelectionLayout(currentMonthEventDaysList);

        CalendarDateSelected?.Invoke(sender, currentDate);
    }

    public void SetCalendarMonth(List<string> eventDaysList = null, bool isCurrentDay = false)
    {
        short eventDay = !eventDaysList.HasValidItem() ? (short)1 : Convert.ToInt16(eventDaysList[0]); //if there are no events in current month the set it to first day to avoid day overflow exception

        DateTime currentData = isCurrentDay ? DateTime.Today : currentDate;

        // Moves to the chosen day in the same month, e.g. today May 20 with event days 7 and 12
        // gives May 7.
        currentDate = selectedDate = currentData.AddDays(eventDay - currentData.Day);

        SetDaySelectionLayout(eventDaysList);
    }

    void SetDaySelectionLayout(List<string> eventDaysList)
    {
        currentMonthEventDaysList = eventDaysList;
        daysList = new List<CalendarCell>();
        // The count of leading slots equals the weekday of the 1st, with Sunday as 0; the +1 and
        // -1 cancel.
        int firstCurrentDayOfWeek = (int)(currentDate.AddDays(1 - currentDate.Day).DayOfWeek + 1) - 1;
        int prevMonth = currentDate.Month == 1 ? 12 : currentDate.Month - 1;
        // Inserting at index 0 puts the previous month's last days in ascending order: a month
        // starting on Wednesday after a 30-day month gets 28, 29, 30.
        int daysInPrevMonth = DateTime.DaysInMonth(currentDate.Month == 1 ? currentDate.Year - 1 : currentDate.Year, prevMonth);

        //prev nonth days list
        for (int i = 0; i < firstCurrentDayOfWeek; i++)
            daysList.Insert(0, new CalendarCell()
            {
                Text = (daysInPrevMonth - i).ToString(),
                IsDisabled = true
            });


        int currentMonthDays = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);
        //current month days list
        for (int dayNum = 1; dayNum <= currentMonthDays; dayNum++)
        {
            var cell = new CalendarCell()
            {
                Text = dayNum.ToString(),
                IsSelected = dayNum == currentDate.Day && currentDate == selectedDate.Date,
                IsIndicateCurrentDate = dayNum == DateTime.Today.Day && currentDate.Month == DateTime.Today.Month && currentDate.Year == DateTime.Today.Year
            };

            bool isDayItemPresent = eventDaysList.HasValidItem() && eventDaysList.Contains(dayNum.ToString());
            if (cell.IsSelected)
            {
                cell.BackgroundColor = "Green1";
                cell.BorderColor = "Green1";
                cell.TextColor = isDayItemPresent ? "White" : "";
            }
            else if (cell.IsIndicateCurrentDate)
            {
                //current date is indicated same like selected but with light green color
                cell.BackgroundColor = "FadedGreen1";
                cell.BorderColor = "Green1";
                cell.TextColor = isDayItemPresent ? "Green1" : "";
            }
            else if (isDayItemPresent)
            {
                cell.BackgroundColor = "#EDFAFF,#585857";
                cell.BorderColor = "#D4D8E1,#585857";
                cell.TextColor = "#007FAC,#3D9B35";
            }
            else
            {
                cell.BackgroundColor = cell.BorderColor = cell.TextColor = "";
            }

            daysList.Add(cell);
        }

        //next month days list
        int remainingDaysToFillRow = 7 - (daysList.Count % 7);
        // When the last row is already full the remainder is 7, so nothing is added.
        if (remainingDaysToFillRow < 7)
            for (int i = 1; i <= remainingDaysToFillRow; i++)
                daysList.Add(new CalendarCell()
                {
                    Text = (i).ToString(),
                    IsDisabled = true
                });

        // Pads the grid to six rows: four rows (a 28-day month starting on Sunday) get 14 more
        // cells, and five rows get 7.
        if (daysList.Count / 7 == 4)
            for (int i = 1; i < 15; i++)
                daysList.Add(new CalendarCell()
                {
                    Text = (i).ToString(),
                    IsDisabled = true
                });
        else if (daysList.Count / 7 == 5)
        {
            // A last label below 8 is a trailing next-month cell, so numbering continues after it;
            // otherwise the month ended the row and numbering restarts at 1. For example, a grid
            // ending at 3 adds 4 to 10.
            var lastDay = Convert.ToInt16(daysList[daysList.Count - 1].Text);
            var firstDay = lastDay < 8 ? lastDay + 1 : 1;
            for (int i = firstDay; i < (firstDay + 7); i++)
                daysList.Add(new CalendarCell()
                {
                    Text = (i).ToString(),
                    IsDisabled = true
                });
        }

        daysCollection.ItemsSource = daysList;
        // The month name is formatted with the current culture.
        titleLabel.Text = currentDate.ToString("MMMM yyyy");
    }
}
