/*
 * Displays one quick filter of a home widget. All four string properties share one change callback
 * that redraws the title, the count and the icon together, choosing the dark or light icon from
 * the app's theme at that moment.
 */
namespace NordaVo.Views;

/// <summary>
/// One quick filter of a home widget: its icon, title and count.
/// </summary>
public partial class QuickFilterItemTemplate : ContentView
{
    public QuickFilterItemTemplate()
    {
        InitializeComponent();
    }

    public static readonly BindableProperty TitleProperty = Create(nameof(Title));
    public static readonly BindableProperty CountProperty = Create(nameof(Count));
    public static readonly BindableProperty LightModeIconSourceProperty = Create(nameof(LightModeIconSource));
    public static readonly BindableProperty DarkModeIconSourceProperty = Create(nameof(DarkModeIconSource));

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string Count { get => (string)GetValue(CountProperty); set => SetValue(CountProperty, value); }
    public string LightModeIconSource { get => (string)GetValue(LightModeIconSourceProperty); set => SetValue(LightModeIconSourceProperty, value); }
    public string DarkModeIconSource { get => (string)GetValue(DarkModeIconSourceProperty); set => SetValue(DarkModeIconSourceProperty, value); }

    /// <summary>
    /// Every property created here gets the same callback, so setting any one of them rewrites all
    /// three parts of the card.
    /// </summary>
    static BindableProperty Create(string name) => BindableProperty.Create(name, typeof(string), typeof(QuickFilterItemTemplate),
        propertyChanged: (bindable, oldValue, newValue) => ((QuickFilterItemTemplate)bindable).Refresh());

    void Refresh()
    {
        titleLabel.Text = Title;
        countLabel.Text = Count;
        // The theme is read only when a property changes, so a later theme switch leaves the icon
        // as it was until a property is set again. With no current application the comparison
        // fails and the light icon is used.
        icon.Source = Application.Current?.RequestedTheme == AppTheme.Dark ? DarkModeIconSource : LightModeIconSource;
    }
}
