/*
 * Shows a text inside a round border and turns a tap anywhere on the view into CellTapped. The
 * four bindable properties reach the inner views through bindings whose source is the cell itself.
 * The inner views therefore follow later changes and do not depend on the cell's BindingContext.
 */
namespace NordaVo.Controls;

/// <summary>
/// A round cell of the calendar with a text; a tap raises CellTapped.
/// </summary>
public class CustomCalendarCell : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty CellTextProperty = BindableProperty.Create(nameof(CellText), typeof(string), typeof(CustomCalendarCell));
    /// <summary>
    /// Until a caller sets them, the defaults apply: a 40 diameter, a transparent fill and a fixed
    /// hex text colour.
    /// </summary>
    public static readonly BindableProperty CellDiameterProperty = BindableProperty.Create(nameof(CellDiameter), typeof(double), typeof(CustomCalendarCell), 40d);
    public static readonly BindableProperty CellFillColorProperty = BindableProperty.Create(nameof(CellFillColor), typeof(Color), typeof(CustomCalendarCell), Colors.Transparent);
    public static readonly BindableProperty CellTextColorProperty = BindableProperty.Create(nameof(CellTextColor), typeof(Color), typeof(CustomCalendarCell), Color.FromArgb("#3F403C"));

    #endregion

    #region Properties

    public string CellText { get => (string)GetValue(CellTextProperty); set => SetValue(CellTextProperty, value); }

    public double CellDiameter { get => (double)GetValue(CellDiameterProperty); set => SetValue(CellDiameterProperty, value); }

    public Color CellFillColor { get => (Color)GetValue(CellFillColorProperty); set => SetValue(CellFillColorProperty, value); }

    public Color CellTextColor { get => (Color)GetValue(CellTextColorProperty); set => SetValue(CellTextColorProperty, value); }

    #endregion

    #region Events

    public event EventHandler CellTapped;

    #endregion

    #region Constructor

    public CustomCalendarCell()
    {
        var label = new Label { FontFamily = "OSRegular", FontSize = 14, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(CellText), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(CellTextColor), source: this));
        // CircleBorder.Create gets the cell and the names of CellDiameter and CellFillColor, not
        // their values, so renaming either property changes what it receives.
        Border circle = CircleBorder.Create(this, label, nameof(CellDiameter), nameof(CellFillColor));
        // Centring keeps the circle in the middle when the cell is given more width than its
        // diameter.
        circle.HorizontalOptions = LayoutOptions.Center;
        Content = circle;

        var tap = new TapGestureRecognizer();
        // The recognizer sits on the whole cell, so a tap anywhere on it counts. The sender passed
        // on is the cell, not the recognizer, and the arguments are empty.
        tap.Tapped += (sender, e) => CellTapped?.Invoke(this, EventArgs.Empty);
        GestureRecognizers.Add(tap);
    }

    #endregion
}
