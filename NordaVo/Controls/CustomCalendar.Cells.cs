using NordaVo.Models;
using System.Runtime.CompilerServices;

namespace NordaVo.Controls;

public partial class CustomCalendar : ContentView
{
    #region BindableProperties


    public static readonly BindableProperty CalendarTitleProperty = BindableProperty.Create(
        nameof(CalendarTitle), typeof(string), typeof(CustomCalendar), null, BindingMode.OneWay);

    /// <summary>
    /// TwoWay by default, so a plain binding writes picked dates back to its source;
    /// DateTime.MinValue stands until one is bound.
    /// </summary>
    public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(
        nameof(SelectedDate), typeof(DateTime), typeof(CustomCalendar), DateTime.MinValue, BindingMode.TwoWay);
    
    #endregion

    #region Marked days

    private Dictionary<DateTime, Color> markedDays = new();

    /// <summary>
    /// Gets the month the calendar shows.
    /// </summary>
    public DateTime DisplayedMonth => currentDate;

    /// <summary>
    /// Fills the given days with their colours, as a view-only calendar marks them.
    /// </summary>
    public void MarkDays(Dictionary<DateTime, Color> days)
    {
        markedDays = days;
        if (currentSelection == CalendarSelection.Day)
        {
            SetDaySelectionLayout();
        }
    }

    /// <summary>
    /// The colour of a day of the shown month that is marked; none for other cells.
    /// </summary>
    private Color GetMark(CalendarCell item) =>
        !item.IsDisabled && int.TryParse(item.Text, out int day) && day <= DateTime.DaysInMonth(currentDate.Year, currentDate.Month)
        && markedDays.TryGetValue(new DateTime(currentDate.Year, currentDate.Month, day), out Color color) ? color : null;

    #endregion

    #region Templates

    /// <summary>
    /// Template for a disabled day cell
    /// </summary>
    private static DataTemplate CreateDisabledCellTemplate()
    {
        return new DataTemplate(() =>
        {
            var cell = new CustomCalendarCell();
            cell.SetBinding(CustomCalendarCell.CellTextProperty, "Text");
            cell.HeightRequest = 40d;
            // Diameter matches the 40-unit height request so the tile draws round.
            cell.SetValue(CustomCalendarCell.CellDiameterProperty, 40d);
            cell.IsEnabled = false;
            return cell;
        });
    }

    /// <summary>
    /// Template for a weekday of the header
    /// </summary>
    private object CreateWeekHeaderItem()
    {
        var label = new Label { Style = GetResource<Style>("Label12RegularGray8Gray6Style"), HorizontalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, "Text");
        return label;
    }

    /// <summary>
    /// Template for a day cell: a tap selects it
    /// </summary>
    private object CreateDayItem() => CreateSelectableCell(40d);

    /// <summary>
    /// Template for a year or month cell: a tap selects it
    /// </summary>
    private object CreateYearMonthItem() => CreateSelectableCell(60d);

    /// <summary>
    /// A cell filled green while its item is selected and greyed while disabled.
    /// </summary>
    private CustomCalendarCell CreateSelectableCell(double diameter)
    {
        var cell = new CustomCalendarCell { HeightRequest = diameter, CellDiameter = diameter };
        cell.SetBinding(CustomCalendarCell.CellTextProperty, "Text");
        cell.CellTapped += OnCellSelected;
        cell.BindingContextChanged += (sender, e) =>
        {
            if (cell.BindingContext is not CalendarCell item)
            {
                return;
            }

            void ApplySelection()
            {
                cell.CellFillColor = item.IsSelected ? GetResource<Color>("Green1") : GetMark(item) ?? Colors.Transparent;
                cell.CellTextColor = item.IsDisabled ? GetResource<Color>("Gray5") : item.IsSelected ? Colors.White : GetResource<Color>("Gray9");
            }

            item.PropertyChanged += (s, args) => ApplySelection();
            ApplySelection();
        };
        return cell;
    }

    #endregion

}
