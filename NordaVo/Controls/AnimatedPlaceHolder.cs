/*
 * Shows a rounded block in a light or dark grey, chosen by app theme, whose size follows
 * PlaceholderHeight and PlaceholderWidth, and pulses its opacity while Animate is true. Each
 * change of Animate starts a half-second dispatcher timer that keeps toggling the block until a
 * tick finds Animate false.
 */
namespace NordaVo.Controls;

/// <summary>
/// A grey block that stands where content is loading; it pulses while Animate is set.
/// </summary>
public class AnimatedPlaceHolder : ContentView
{
    #region BindableProperties

    /// <summary>
    /// Turning Animate off also starts a timer: its first tick puts the opacity back to 1 and then
    /// ends it.
    /// </summary>
    public static readonly BindableProperty AnimateProperty = BindableProperty.Create(nameof(Animate), typeof(bool), typeof(AnimatedPlaceHolder), false, propertyChanged: (bindable, oldValue, newValue) => ((AnimatedPlaceHolder)bindable).StartPulse());
    public static readonly BindableProperty PlaceholderHeightProperty = BindableProperty.Create(nameof(PlaceholderHeight), typeof(double), typeof(AnimatedPlaceHolder), 12d);
    public static readonly BindableProperty PlaceholderWidthProperty = BindableProperty.Create(nameof(PlaceholderWidth), typeof(double), typeof(AnimatedPlaceHolder), 100d);

    #endregion

    #region Properties

    public bool Animate { get => (bool)GetValue(AnimateProperty); set => SetValue(AnimateProperty, value); }

    public double PlaceholderHeight { get => (double)GetValue(PlaceholderHeightProperty); set => SetValue(PlaceholderHeightProperty, value); }

    public double PlaceholderWidth { get => (double)GetValue(PlaceholderWidthProperty); set => SetValue(PlaceholderWidthProperty, value); }

    #endregion

    #region Constructor

    public AnimatedPlaceHolder()
    {
        var block = new BoxView { CornerRadius = 4 };
        block.SetAppThemeColor(BoxView.ColorProperty, Color.FromArgb("#EAEAEA"), Color.FromArgb("#3F403C"));
        block.SetBinding(HeightRequestProperty, new Binding(nameof(PlaceholderHeight), source: this));
        block.SetBinding(WidthRequestProperty, new Binding(nameof(PlaceholderWidth), source: this));
        Content = block;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// When the view has no Dispatcher, no timer starts and the opacity stays as it is.
    /// </summary>
    private void StartPulse()
    {
        // Fades between half and full opacity every half second while Animate stays set.
        Dispatcher?.StartTimer(TimeSpan.FromMilliseconds(500), () =>
        {
            // With Animate true the opacity goes 1, 0.5, 1, 0.5 from tick to tick; with it false a
            // tick sets it to 1.
            Content.Opacity = Animate && Content.Opacity == 1 ? 0.5 : 1;
            return Animate;
        });
    }

    #endregion
}
