/*
 * Draws a radio image beside a text inside a borderless, transparent frame and marks itself chosen
 * when tapped. The image follows IsSelected through a converter. A tap sets IsSelected before
 * raising Selected, so handlers already see the new state.
 */
namespace NordaVo.Controls;

/// <summary>
/// A choice with a text: a tap selects it and raises Selected, with the checkbox as the sender.
/// </summary>
public class CustomCheckbox : Frame
{
    #region BindableProperties

    /// <summary>
    /// IsSelected binds two-way by default, so a tap writes true back to the bound source. Nothing
    /// here sets it to false, and tapping a chosen box sets true again and still raises Selected.
    /// </summary>
    public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CustomCheckbox), false, BindingMode.TwoWay);
    public static readonly BindableProperty ItemTextProperty = BindableProperty.Create(nameof(ItemText), typeof(string), typeof(CustomCheckbox));

    #endregion

    #region Properties

    public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

    public string ItemText { get => (string)GetValue(ItemTextProperty); set => SetValue(ItemTextProperty, value); }

    #endregion

    #region Events

    public event EventHandler Selected;

    #endregion

    #region Constructor

    public CustomCheckbox()
    {
        Padding = 0;
        HasShadow = false;
        BorderColor = Colors.Transparent;
        BackgroundColor = Colors.Transparent;

        var image = new Image { HeightRequest = 20, WidthRequest = 20 };
        // The converter picks an image file name by state. Since FuncConverter returns default for
        // a value that is not a bool, such a value gives a null source and no image.
        image.SetBinding(Image.SourceProperty, new Binding(nameof(IsSelected), source: this, converter: new FuncConverter<bool, ImageSource>(selected => selected ? "radiobutton_on_icon.png" : "radiobutton_off_icon_light.png")));
        var label = new Label { FontFamily = "OSRegular", FontSize = 14, VerticalTextAlignment = TextAlignment.Center };
        label.SetBinding(Label.TextProperty, new Binding(nameof(ItemText), source: this));
        Content = new HorizontalStackLayout { Spacing = 8, Children = { image, label } };

        var tap = new TapGestureRecognizer();
        tap.Tapped += (sender, e) =>
        {
            IsSelected = true;
            Selected?.Invoke(this, EventArgs.Empty);
        };
        GestureRecognizers.Add(tap);
    }

    #endregion
}
