/*
 * Shows a text centred in a filled circle; the circle comes from CircleBorder, bound to Diameter
 * and FillColor, and the label is bound to CellText and TextColor.
 */
namespace NordaVo.Controls;

/// <summary>
/// A filled circle with a text in it.
/// </summary>
public class CircularTextCell : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty CellTextProperty = BindableProperty.Create(nameof(CellText), typeof(string), typeof(CircularTextCell));
    /// <summary>
    /// Used for both sides and, halved, for the corner radius, so the default makes a 30-unit
    /// circle with radius 15.
    /// </summary>
    public static readonly BindableProperty DiameterProperty = BindableProperty.Create(nameof(Diameter), typeof(double), typeof(CircularTextCell), 30d);
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CircularTextCell), Colors.Transparent);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CircularTextCell), Colors.White);

    #endregion

    #region Properties

    public string CellText { get => (string)GetValue(CellTextProperty); set => SetValue(CellTextProperty, value); }

    public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    #endregion

    #region Constructor

    public CircularTextCell()
    {
        // The font size is fixed at 12 and both alignments are centred, so a short text sits in
        // the middle of the circle; a longer one is not shrunk to fit.
        var label = new Label { FontFamily = "OSSemibold", FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(CellText), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        // The border has no padding, so the label spans the whole circle.
        Content = CircleBorder.Create(this, label, nameof(Diameter), nameof(FillColor));
    }

    #endregion
}
