/*
 * Shows a rounded, bordered label that acts as a button. Text, colours, alignment and corner
 * radius are bound from the control's properties onto the label and the border, and a tap gesture
 * on the whole view calls OnTapped. OnTapped raises Tapped and then runs ButtonCommand with
 * ButtonCommandParameter only when the command says it can execute.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;

namespace NordaVo.Controls;

/// <summary>
/// A rounded button: a tap raises Tapped and runs ButtonCommand with ButtonCommandParameter.
/// </summary>
public class CustomButton : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomButton));
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CustomButton), Colors.White);
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CustomButton), Colors.Transparent);
    /// <summary>
    /// With the transparent default, the border's one-unit stroke is drawn but not seen.
    /// </summary>
    public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomButton), Colors.Transparent);
    /// <summary>
    /// The default of 0 gives square corners; each new value goes through the converter into the
    /// border's RoundRectangle.
    /// </summary>
    public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomButton), 0d);
    public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomButton), TextAlignment.Center);
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(CustomButton));
    public static readonly BindableProperty ButtonCommandParameterProperty = BindableProperty.Create(nameof(ButtonCommandParameter), typeof(object), typeof(CustomButton));

    #endregion

    #region Properties

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

    public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

    public ICommand ButtonCommand { get => (ICommand)GetValue(ButtonCommandProperty); set => SetValue(ButtonCommandProperty, value); }

    public object ButtonCommandParameter { get => GetValue(ButtonCommandParameterProperty); set => SetValue(ButtonCommandParameterProperty, value); }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when the button is tapped; the sender is the button.
    /// </summary>
    public event EventHandler Tapped;

    #endregion

    #region Constructor

    public CustomButton()
    {
        // The label is centred vertically, and its horizontal alignment follows
        // HorizontalTextAlignment, which defaults to Center.
        var label = new Label { VerticalTextAlignment = TextAlignment.Center, FontFamily = "OSSemibold", FontSize = 14 };
        label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        label.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), source: this));

        // The label sits 15 units in from the left and right edges with no vertical padding, so
        // the button's height comes from its text or from the size the layout gives it.
        var border = new Border { Content = label, Padding = new Thickness(15, 0), StrokeThickness = 1 };
        border.SetBinding(Border.BackgroundColorProperty, new Binding(nameof(FillColor), source: this));
        border.SetBinding(Border.StrokeProperty, new Binding(nameof(BorderColor), source: this));
        border.SetBinding(Border.StrokeShapeProperty, new Binding(nameof(CornerRadius), source: this, converter: new FuncConverter<double, IShape>(radius => new RoundRectangle { CornerRadius = radius })));

        var tap = new TapGestureRecognizer();
        // The recognizer is on the ContentView itself, so taps on the padding and the border count
        // as well as taps on the text.
        tap.Tapped += (sender, e) => OnTapped();
        GestureRecognizers.Add(tap);
        Content = border;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Tapped is raised on every tap, before the command and whatever the command decides.
    /// </summary>
    private void OnTapped()
    {
        Tapped?.Invoke(this, EventArgs.Empty);
        // With no command, ?. yields null and null == true is false, so nothing runs; a command
        // whose CanExecute returns false is skipped too, while Tapped has already fired.
        if (ButtonCommand?.CanExecute(ButtonCommandParameter) == true)
        {
            ButtonCommand.Execute(ButtonCommandParameter);
        }
    }

    #endregion
}
