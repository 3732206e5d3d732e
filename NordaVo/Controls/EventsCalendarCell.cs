/*
 * Draws a day as a 36-unit circle with a 1-unit stroke around its text and restyles it when a look
 * property changes. Every such property shares OnLookChanged, which recomputes all colours and the
 * font from the current values rather than applying just the changed one. Colour texts go through
 * GetColor, and fixed defaults replace any null it returns. A tap raises CellSelected; the cell
 * never sets IsSelected itself.
 */
using Microsoft.Maui.Controls.Shapes;

namespace NordaVo.Controls;

/// <summary>
/// A day of the events calendar. Its colours come as text: a colour key of the app's resources ("Green1")
/// or a "light,dark" pair of hex colours; an empty text leaves the default.
/// </summary>
public class EventsCalendarCell : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty CellTextProperty = BindableProperty.Create(nameof(CellText), typeof(string), typeof(EventsCalendarCell));
    public static readonly BindableProperty CellBorderColorProperty = BindableProperty.Create(nameof(CellBorderColor), typeof(string), typeof(EventsCalendarCell), propertyChanged: OnLookChanged);
    public static readonly BindableProperty CellFillColorProperty = BindableProperty.Create(nameof(CellFillColor), typeof(string), typeof(EventsCalendarCell), propertyChanged: OnLookChanged);
    public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(string), typeof(EventsCalendarCell), propertyChanged: OnLookChanged);
    public static readonly BindableProperty IsCurrentDateProperty = BindableProperty.Create(nameof(IsCurrentDate), typeof(bool), typeof(EventsCalendarCell), false, propertyChanged: OnLookChanged);
    public static readonly BindableProperty IsDisabledProperty = BindableProperty.Create(nameof(IsDisabled), typeof(bool), typeof(EventsCalendarCell), false, propertyChanged: OnLookChanged);
    public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(EventsCalendarCell), false, propertyChanged: OnLookChanged);

    #endregion

    #region fieldvariables

    private readonly Border circle;
    private readonly Label label;

    #endregion

    #region Properties

    public string CellText { get => (string)GetValue(CellTextProperty); set => SetValue(CellTextProperty, value); }

    public string CellBorderColor { get => (string)GetValue(CellBorderColorProperty); set => SetValue(CellBorderColorProperty, value); }

    public string CellFillColor { get => (string)GetValue(CellFillColorProperty); set => SetValue(CellFillColorProperty, value); }

    public string IndicatorColor { get => (string)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }

    public bool IsCurrentDate { get => (bool)GetValue(IsCurrentDateProperty); set => SetValue(IsCurrentDateProperty, value); }

    public bool IsDisabled { get => (bool)GetValue(IsDisabledProperty); set => SetValue(IsDisabledProperty, value); }

    public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

    #endregion

    #region Events

    public event EventHandler CellSelected;

    #endregion

    #region Constructor

    public EventsCalendarCell()
    {
        label = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(CellText), source: this));
        // The corner radius of 18 is half the 36 width and height, which turns the rounded
        // rectangle into a circle, so these three values must change together.
        circle = new Border { Content = label, HeightRequest = 36, WidthRequest = 36, StrokeThickness = 1, StrokeShape = new RoundRectangle { CornerRadius = 18 } };
        Content = circle;
        // Property callbacks run only when a value changes, so without this call a cell that keeps
        // every default would never get its transparent fill, stroke and default text colour.
        OnLookChanged(this, null, null);

        var tap = new TapGestureRecognizer();
        tap.Tapped += (sender, e) => CellSelected?.Invoke(this, EventArgs.Empty);
        GestureRecognizers.Add(tap);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Gets the colour a text names: a "light,dark" pair of hex colours, a hex colour, or a colour key of the
    /// app's resources; null for an empty text or an unknown key.
    /// </summary>
    private static Color GetColor(string color)
    {
        if (string.IsNullOrWhiteSpace(color))
        {
            return null;
        }

        string[] pair = color.Split(',');
        // With no running Application, the first part is taken. Example: "#FFFFFF,#000000" under
        // the dark theme picks "#000000". A text without a comma is used in both themes.
        string chosen = pair.Length > 1 && Application.Current?.RequestedTheme == AppTheme.Dark ? pair[1] : pair[0];
        if (chosen.StartsWith('#'))
        {
            return Color.FromArgb(chosen);
        }

        // A key is trimmed before lookup. A missing key and a resource that is not a Color both
        // yield null.
        return Application.Current != null && Application.Current.Resources.TryGetValue(chosen.Trim(), out object value) ? value as Color : null;
    }

    private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var cell = (EventsCalendarCell)bindable;
        // Returning early makes a callback that runs before the constructor body has assigned the
        // fields do nothing.
        if (cell.circle == null)
        {
            return;
        }

        cell.circle.BackgroundColor = GetColor(cell.CellFillColor) ?? Colors.Transparent;
        cell.circle.Stroke = GetColor(cell.CellBorderColor) ?? Colors.Transparent;
        // IsDisabled takes precedence: a disabled day gets the fixed disabled colour whatever
        // IndicatorColor says. Otherwise a missing or unresolved indicator falls back to the
        // default text colour.
        cell.label.TextColor = cell.IsDisabled ? Color.FromArgb("#979797") : GetColor(cell.IndicatorColor) ?? Color.FromArgb("#3F403C");
        // In this method, the font is the only thing IsSelected changes, and a selected day and
        // the current date share the semibold font.
        cell.label.FontFamily = cell.IsSelected || cell.IsCurrentDate ? "OSSemibold" : "OSRegular";
    }

    #endregion
}
