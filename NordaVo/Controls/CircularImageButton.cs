/*
 * Shows an image centred in a filled circle and reports taps. The circle is built by CircleBorder,
 * which binds its size, fill and corner shape to named properties of the control, and
 * CircularTextCell uses the same helper. A tap first raises Tapped and then runs ButtonCommand
 * with a null parameter.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;

namespace NordaVo.Controls;

/// <summary>
/// A round button with an image: a tap raises Tapped and runs ButtonCommand.
/// </summary>
public class CircularImageButton : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircularImageButton), Colors.Transparent);
    public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CircularImageButton));
    public static readonly BindableProperty DiameterProperty = BindableProperty.Create(nameof(Diameter), typeof(double), typeof(CircularImageButton), 30d);
    /// <summary>
    /// The image is a square of this side inside the circle, so the defaults give a 16-unit image
    /// in a 30-unit circle.
    /// </summary>
    public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(nameof(ImageSize), typeof(double), typeof(CircularImageButton), 16d);
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(CircularImageButton));

    #endregion

    #region Properties

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

    public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }

    public double ImageSize { get => (double)GetValue(ImageSizeProperty); set => SetValue(ImageSizeProperty, value); }

    public ICommand ButtonCommand { get => (ICommand)GetValue(ButtonCommandProperty); set => SetValue(ButtonCommandProperty, value); }

    #endregion

    #region Events

    public event EventHandler Tapped;

    #endregion

    #region Constructor

    public CircularImageButton()
    {
        var image = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
        image.SetBinding(HeightRequestProperty, new Binding(nameof(ImageSize), source: this));
        image.SetBinding(WidthRequestProperty, new Binding(nameof(ImageSize), source: this));
        // Diameter and FillColor are passed by name because CircleBorder binds to them as strings
        // on this control.
        Content = CircleBorder.Create(this, image, nameof(Diameter), nameof(FillColor));

        var tap = new TapGestureRecognizer();
        tap.Tapped += (sender, e) =>
        {
            // Listeners of Tapped run before the command, and the command is skipped when
            // ButtonCommand is null.
            Tapped?.Invoke(this, EventArgs.Empty);
            ButtonCommand?.Execute(null);
        };
        GestureRecognizers.Add(tap);
    }

    #endregion
}

/// <summary>
/// The round border that the circular controls share, sized and filled from the control's properties.
/// </summary>
internal static class CircleBorder
{
    /// <summary>
    /// The property names are resolved at run time on control, so they must name bindable
    /// properties it has; the content sits inside with no padding and no stroke.
    /// </summary>
    internal static Border Create(BindableObject control, View content, string diameterProperty, string fillColorProperty)
    {
        var border = new Border { Content = content, StrokeThickness = 0, Padding = 0 };
        border.SetBinding(VisualElement.HeightRequestProperty, new Binding(diameterProperty, source: control));
        border.SetBinding(VisualElement.WidthRequestProperty, new Binding(diameterProperty, source: control));
        border.SetBinding(VisualElement.BackgroundColorProperty, new Binding(fillColorProperty, source: control));
        // Half the diameter as corner radius turns the square into a circle: a Diameter of 30
        // gives a 30 by 30 border with radius 15, and a new Diameter reshapes it.
        border.SetBinding(Border.StrokeShapeProperty, new Binding(diameterProperty, source: control, converter: new FuncConverter<double, IShape>(diameter => new RoundRectangle { CornerRadius = diameter / 2 })));
        return border;
    }
}
