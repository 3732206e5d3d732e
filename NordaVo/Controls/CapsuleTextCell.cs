/*
 * Shows a text in a rounded, strokeless capsule whose text, colour and size come from CellText,
 * TextColor and TextSize. The background is chosen by OnColorChanged whenever FillColor or
 * DarkModeColor changes: DarkModeColor when the app theme is dark and that colour is set,
 * FillColor otherwise.
 */
using Microsoft.Maui.Controls.Shapes;

namespace NordaVo.Controls;

/// <summary>
/// A text in a filled capsule; in dark mode the capsule takes DarkModeColor.
/// </summary>
public class CapsuleTextCell : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty CellTextProperty = BindableProperty.Create(nameof(CellText), typeof(string), typeof(CapsuleTextCell));
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CapsuleTextCell), Colors.Transparent, propertyChanged: OnColorChanged);
    /// <summary>
    /// Null by default, which makes OnColorChanged fall back to FillColor even in dark mode.
    /// </summary>
    public static readonly BindableProperty DarkModeColorProperty = BindableProperty.Create(nameof(DarkModeColor), typeof(Color), typeof(CapsuleTextCell), null, propertyChanged: OnColorChanged);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CapsuleTextCell), Colors.White);
    public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(CapsuleTextCell), 12d);

    #endregion

    #region Properties

    public string CellText { get => (string)GetValue(CellTextProperty); set => SetValue(CellTextProperty, value); }

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    public Color DarkModeColor { get => (Color)GetValue(DarkModeColorProperty); set => SetValue(DarkModeColorProperty, value); }

    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

    public double TextSize { get => (double)GetValue(TextSizeProperty); set => SetValue(TextSizeProperty, value); }

    #endregion

    #region Constructor

    public CapsuleTextCell()
    {
        var label = new Label { FontFamily = "OSSemibold", HorizontalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(CellText), source: this));
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        label.SetBinding(Label.FontSizeProperty, new Binding(nameof(TextSize), source: this));
        // HorizontalOptions Start keeps the capsule to the width of its text plus 10 on each side
        // instead of filling the width offered to it; a corner radius of 10 rounds the ends.
        Content = new Border { Content = label, Padding = new Thickness(10, 2), StrokeThickness = 0, StrokeShape = new RoundRectangle { CornerRadius = 10 }, HorizontalOptions = LayoutOptions.Start };
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Runs only on a colour change, so a cell where neither colour is ever set keeps the border's
    /// default background rather than the Transparent of FillColor.
    /// </summary>
    private static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var cell = (CapsuleTextCell)bindable;
        // The theme is read at the moment a colour is set, and a null Application.Current counts
        // as light.
        bool isDark = Application.Current?.RequestedTheme == AppTheme.Dark;
        cell.Content.BackgroundColor = isDark && cell.DarkModeColor != null ? cell.DarkModeColor : cell.FillColor;
    }

    #endregion
}
