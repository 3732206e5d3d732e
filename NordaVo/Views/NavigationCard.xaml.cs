/*
 * Shows a tappable card whose header label follows the bound HeaderText and whose tap gesture runs
 * the bound ButtonCommand.
 */
namespace NordaVo.Views;

/// <summary>
/// A card with a title that runs its command when tapped.
/// </summary>
public partial class NavigationCard : ContentView
{
    public NavigationCard()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The label is written only from this change callback, so it keeps its XAML text until
    /// HeaderText is first set to a value other than the current one.
    /// </summary>
    public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(NavigationCard),
        propertyChanged: (bindable, oldValue, newValue) => ((NavigationCard)bindable).headerLabel.Text = newValue as string);

    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(NavigationCard));

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public ICommand ButtonCommand
    {
        get => (ICommand)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    /// <summary>
    /// Runs the command with a null parameter and without asking CanExecute; with no command bound
    /// the tap does nothing.
    /// </summary>
    private void OnCardTapped(object sender, TappedEventArgs e) => ButtonCommand?.Execute(null);
}
