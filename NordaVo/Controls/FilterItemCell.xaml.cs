/*
 * Shows the FilterValue string in the label declared in its XAML, copying the text whenever the
 * property changes.
 */
using System.Runtime.CompilerServices;

namespace NordaVo.Controls;

public partial class FilterItemCell : ContentView
{
    public static readonly BindableProperty FilterValueProperty = BindableProperty.Create(
       nameof(FilterValue),
       typeof(string),
       typeof(FilterItemCell),
       default,
       BindingMode.TwoWay);

    public string FilterValue
    {
        get => (string)GetValue(FilterValueProperty);
        set => SetValue(FilterValueProperty, value);
    }

    public FilterItemCell()
    {
        InitializeComponent();
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // This runs only on a change, so until FilterValue is first set the label keeps whatever
        // text its XAML gives it.
        if (propertyName == nameof(FilterValue))
        {
            this.label.Text = FilterValue;
        }
    }
}
