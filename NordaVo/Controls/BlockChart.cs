/*
 * Draws a titled progress bar whose green part grows from the left with CurrentValue over
 * MaxValue, and under it two rows that print each value after its title. Changing either number
 * reruns OnValueChanged, which turns the clamped share into star widths for the bar's two columns.
 */
namespace NordaVo.Controls;

/// <summary>
/// A bar of how far a current value has come towards a maximum, with its title and both values.
/// </summary>
public class BlockChart : ContentView
{
    #region BindableProperties

    public static readonly BindableProperty ChartTitleProperty = BindableProperty.Create(nameof(ChartTitle), typeof(string), typeof(BlockChart));
    /// <summary>
    /// CurrentValue and MaxValue share one change handler, so the bar is recomputed whichever of
    /// the two moves.
    /// </summary>
    public static readonly BindableProperty CurrentValueProperty = BindableProperty.Create(nameof(CurrentValue), typeof(double), typeof(BlockChart), 0d, propertyChanged: OnValueChanged);
    public static readonly BindableProperty CurrentValueTitleProperty = BindableProperty.Create(nameof(CurrentValueTitle), typeof(string), typeof(BlockChart));
    public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(double), typeof(BlockChart), 0d, propertyChanged: OnValueChanged);
    public static readonly BindableProperty MaxValueTitleProperty = BindableProperty.Create(nameof(MaxValueTitle), typeof(string), typeof(BlockChart));

    #endregion

    #region fieldvariables

    private readonly Grid bar;

    #endregion

    #region Properties

    public string ChartTitle { get => (string)GetValue(ChartTitleProperty); set => SetValue(ChartTitleProperty, value); }

    public double CurrentValue { get => (double)GetValue(CurrentValueProperty); set => SetValue(CurrentValueProperty, value); }

    public string CurrentValueTitle { get => (string)GetValue(CurrentValueTitleProperty); set => SetValue(CurrentValueTitleProperty, value); }

    public double MaxValue { get => (double)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }

    public string MaxValueTitle { get => (string)GetValue(MaxValueTitleProperty); set => SetValue(MaxValueTitleProperty, value); }

    /// <summary>
    /// Gets the share of the maximum that the current value reaches, from 0 to 1; 0 when there is no maximum.
    /// </summary>
    private double Progress => MaxValue > 0 ? Math.Clamp(CurrentValue / MaxValue, 0, 1) : 0;

    #endregion

    #region Constructor

    public BlockChart()
    {
        var title = new Label { FontFamily = "OSSemibold", FontSize = 14 };
        title.SetBinding(Label.TextProperty, new Binding(nameof(ChartTitle), source: this));

        // The green column starts at an absolute width of 0, which matches the empty bar that both
        // defaults of 0 give; OnValueChanged replaces both widths the first time a value changes.
        bar = new Grid { HeightRequest = 12, ColumnDefinitions = { new ColumnDefinition(0), new ColumnDefinition(GridLength.Star) } };
        bar.Add(new BoxView { Color = Color.FromArgb("#3D9B35") }, 0);
        bar.Add(new BoxView { Color = Color.FromArgb("#EAEAEA") }, 1);

        Content = new VerticalStackLayout
        {
            Spacing = 6,
            Children = { title, bar, ValueRow(nameof(CurrentValueTitle), nameof(CurrentValue)), ValueRow(nameof(MaxValueTitle), nameof(MaxValue)) }
        };
    }

    #endregion

    #region Private methods

    private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var chart = (BlockChart)bindable;
        // For CurrentValue 30 and MaxValue 120, Progress is 0.25, so the green column gets 0.25*
        // and the grey one 0.75*, a quarter of the bar; for 150 over 100 it clamps to 1 and the
        // grey column falls to 0*.
        chart.bar.ColumnDefinitions[0].Width = new GridLength(chart.Progress, GridUnitType.Star);
        chart.bar.ColumnDefinitions[1].Width = new GridLength(1 - chart.Progress, GridUnitType.Star);
    }

    private HorizontalStackLayout ValueRow(string titleProperty, string valueProperty)
    {
        var valueTitle = new Label { FontFamily = "OSRegular", FontSize = 12 };
        // The title gets a colon and a space appended, as in "Goal: ".
        valueTitle.SetBinding(Label.TextProperty, new Binding(titleProperty, source: this, stringFormat: "{0}: "));
        var value = new Label { FontFamily = "OSSemibold", FontSize = 12 };
        // Values show thousands grouping and at most two decimals, so 1234.567 prints as 1,234.57
        // and 5 as 5, with the separators of the current culture.
        value.SetBinding(Label.TextProperty, new Binding(valueProperty, source: this, stringFormat: "{0:#,##0.##}"));
        return new HorizontalStackLayout { Children = { valueTitle, value } };
    }

    #endregion
}
