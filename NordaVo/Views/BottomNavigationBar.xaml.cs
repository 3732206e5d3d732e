using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The bottom navigation bar of the pages after sign-in: Home, New Business, Inforce and More, which lists
/// the screens no other screen leads to, and sign-out.
/// </summary>
public partial class BottomNavigationBar : ContentView
{
    #region fieldvariables

    /// <summary>
    /// The More menu's items: the text, the page, and the title the page opens with.
    /// </summary>
    private static readonly (string Text, PageName Page, string Title)[] MoreMenuItems =
    {
        ("Preferences", PageName.Preferences, null),
        ("Training", PageName.Training, null),
        ("Training Resources", PageName.PortalContent, "Training Resources"),
        ("Sales & Marketing", PageName.PortalContent, "Sales & Marketing"),
        ("Service Forms", PageName.ServiceForms, null),
        ("Quick Quote", PageName.WebForms, "Quick Quote"),
        ("eApp", PageName.WebForms, "eApp"),
        ("Switch Role", PageName.WritingAgents, null)
    };

    #endregion

    #region Events

    /// <summary>
    /// Occurs when New Business is tapped; the page decides what that does.
    /// </summary>
    public event EventHandler NewBusinessTapped;

    #endregion

    #region Constructor

    public BottomNavigationBar()
    {
        InitializeComponent();
        foreach ((string text, PageName page, string title) in MoreMenuItems)
        {
            AddMenuItem(text, async () => await ViewModel.NavigateToMenuItemPage(page, title == null ? Array.Empty<object>() : new object[] { title }));
        }

        AddMenuItem("Sign Out", async () => await ViewModel.Logout());
    }

    #endregion

    #region Private methods

    private BaseViewModel ViewModel => (BaseViewModel)BindingContext;

    private void AddMenuItem(string text, Func<Task> action)
    {
        var label = new Label { Text = text, Style = (Style)Application.Current.Resources["Label14RegularGray9Gray6Style"] };
        AutomationProperties.SetIsInAccessibleTree(label, true);
        var tap = new TapGestureRecognizer();
        tap.Tapped += async (sender, e) => await action();
        label.GestureRecognizers.Add(tap);
        moreMenu.Children.Add(label);
    }

    private async void OnHomeTapped(object sender, TappedEventArgs e) => await ViewModel.NavigateToMenuItemPage(PageName.Home);

    private void OnNewBusinessTapped(object sender, TappedEventArgs e) => NewBusinessTapped?.Invoke(this, EventArgs.Empty);

    private async void OnInforceTapped(object sender, TappedEventArgs e) => await ViewModel.NavigateToMenuItemPage(PageName.ClientInformation);

    private void OnMoreTapped(object sender, TappedEventArgs e) => ViewModel.IsMoreMenuVisible = !ViewModel.IsMoreMenuVisible;

    #endregion
}
