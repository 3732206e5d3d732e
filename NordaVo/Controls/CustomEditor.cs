/*
 * Stacks a small header label above a fixed-height Editor wrapped in a rounded, stroked border.
 * Text flows both ways between EditorText and the Editor. HeaderText, Placeholder and FillColor
 * only flow into the inner views.
 */
using Microsoft.Maui.Controls.Shapes;

namespace NordaVo.Controls;

/// <summary>
/// A multi-line text box with a header, in a rounded border.
/// </summary>
public class CustomEditor : ContentView
{
    #region BindableProperties

    /// <summary>
    /// EditorText is two-way by default and the inner binding is two-way too, so typing updates
    /// both this property and whatever is bound to it.
    /// </summary>
    public static readonly BindableProperty EditorTextProperty = BindableProperty.Create(nameof(EditorText), typeof(string), typeof(CustomEditor), null, BindingMode.TwoWay);
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CustomEditor), Colors.Transparent);
    public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(CustomEditor));
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(CustomEditor));

    #endregion

    #region Properties

    public string EditorText { get => (string)GetValue(EditorTextProperty); set => SetValue(EditorTextProperty, value); }

    public Color FillColor { get => (Color)GetValue(FillColorProperty); set => SetValue(FillColorProperty, value); }

    public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }

    public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }

    #endregion

    #region Constructor

    public CustomEditor()
    {
        var header = new Label { FontFamily = "OSRegular", FontSize = 12, Margin = new Thickness(12, 0, 0, 4) };
        header.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: this));

        // With AutoSize disabled and a 120 height request, the editor keeps that height as text
        // grows instead of resizing to fit its text.
        var editor = new Editor { FontFamily = "OSRegular", FontSize = 16, HeightRequest = 120, AutoSize = EditorAutoSizeOption.Disabled };
        editor.SetBinding(Editor.TextProperty, new Binding(nameof(EditorText), BindingMode.TwoWay, source: this));
        editor.SetBinding(Editor.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));

        var border = new Border { Content = editor, Padding = new Thickness(10, 5), Stroke = Color.FromArgb("#D4D8E1"), StrokeShape = new RoundRectangle { CornerRadius = 10 } };
        // FillColor colours the border's background, not the editor's, so the fill also covers the
        // 10 horizontal and 5 vertical padding around the text.
        border.SetBinding(BackgroundColorProperty, new Binding(nameof(FillColor), source: this));
        Content = new VerticalStackLayout { Children = { header, border } };
    }

    #endregion
}
