/*
 * Displays one home page task. Six bindable properties share one change callback that rewrites the
 * title, the description and the icon together. A completed task shows its disabled icon;
 * otherwise the icon follows the app theme read at the time of the change.
 */
namespace NordaVo.Views;

/// <summary>
/// One thing to do on the home page: its icon, title and description; a completed one shows its disabled icon.
/// </summary>
public partial class ThingsToDoItemTemplate : ContentView
{
    public ThingsToDoItemTemplate()
    {
        InitializeComponent();
    }

    public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string));
    public static readonly BindableProperty DescriptionProperty = Create(nameof(Description), typeof(string));
    public static readonly BindableProperty LightModeIconSourceProperty = Create(nameof(LightModeIconSource), typeof(string));
    public static readonly BindableProperty DarkModeIconSourceProperty = Create(nameof(DarkModeIconSource), typeof(string));
    public static readonly BindableProperty DisabledIconSourceProperty = Create(nameof(DisabledIconSource), typeof(string));
    /// <summary>
    /// IsCompleted is the one bool property; the helper passes its type through, so its default is
    /// false and toggling it also redraws the card.
    /// </summary>
    public static readonly BindableProperty IsCompletedProperty = Create(nameof(IsCompleted), typeof(bool));

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
    public string LightModeIconSource { get => (string)GetValue(LightModeIconSourceProperty); set => SetValue(LightModeIconSourceProperty, value); }
    public string DarkModeIconSource { get => (string)GetValue(DarkModeIconSourceProperty); set => SetValue(DarkModeIconSourceProperty, value); }
    public string DisabledIconSource { get => (string)GetValue(DisabledIconSourceProperty); set => SetValue(DisabledIconSourceProperty, value); }
    public bool IsCompleted { get => (bool)GetValue(IsCompletedProperty); set => SetValue(IsCompletedProperty, value); }

    /// <summary>
    /// One callback serves all six properties, so setting any of them rewrites every part of the
    /// card. Until the first change, the labels keep their XAML values.
    /// </summary>
    static BindableProperty Create(string name, Type type) => BindableProperty.Create(name, type, typeof(ThingsToDoItemTemplate),
        propertyChanged: (bindable, oldValue, newValue) => ((ThingsToDoItemTemplate)bindable).Refresh());

    void Refresh()
    {
        titleLabel.Text = Title;
        descriptionLabel.Text = Description;
        // Completion is checked before the theme, so a completed task shows DisabledIconSource
        // even in dark mode. For example, IsCompleted false with the Dark theme gives
        // DarkModeIconSource. Any other theme, or no current application, gives
        // LightModeIconSource.
        icon.Source = IsCompleted ? DisabledIconSource : Application.Current?.RequestedTheme == AppTheme.Dark ? DarkModeIconSource : LightModeIconSource;
    }
}
