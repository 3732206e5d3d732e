/*
 * Draws a filled circle by keeping a BoxView square with a corner radius of half its side.
 */
namespace NordaVo.Controls;

/// <summary>
/// A filled circle of the given diameter.
/// </summary>
public class CircularView : BoxView
{
    #region BindableProperties

    public static readonly BindableProperty DiameterProperty = BindableProperty.Create(nameof(Diameter), typeof(double), typeof(CircularView), 10d, propertyChanged: (bindable, oldValue, newValue) => ((CircularView)bindable).SetSize());
    /// <summary>
    /// Color is only written when FillColor changes, so until then the BoxView keeps its own Color.
    /// </summary>
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircularView), Colors.Transparent, propertyChanged: (bindable, oldValue, newValue) => ((CircularView)bindable).Color = (Color)newValue);

    #endregion

    #region Properties

    public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    #endregion

    #region Constructor

    public CircularView()
    {
        // The default Diameter of 10 fires no change, so the constructor sets the 10 by 10 size
        // and radius 5 itself.
        SetSize();
    }

    #endregion

    #region Private methods

    private void SetSize()
    {
        WidthRequest = HeightRequest = Diameter;
        CornerRadius = Diameter / 2;
    }

    #endregion
}
