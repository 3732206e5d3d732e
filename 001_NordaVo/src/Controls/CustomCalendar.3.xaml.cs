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

    #endregion

}
