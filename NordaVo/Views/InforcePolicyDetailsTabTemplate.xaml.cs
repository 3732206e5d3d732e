/*
 * Builds the in-force policy details tab in code: a scroll view holding a grid with the
 * sub-section cards, then the foot notes, and over both rows a transparent overlay, a triangular
 * pointer and a tooltip frame. Each field row's info icon calls OnTooltipTapped, which places the
 * pointer and frame under that icon and shows all three. A tap on the overlay, or any scroll,
 * hides them again. Scroll events are passed on through ContentScrolled after the tooltip is
 * hidden, and the scroll view is exposed as ContentScrollView.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NordaVo.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InforcePolicyDetailsTabTemplate : ContentView
{
    private ScrollView scrollView;
    private BoxView overlay;
    private Polygon tooltipPointer;
    private Frame tooltipLayout;
    private Label tooltipLabel;

    public InforcePolicyDetailsTabTemplate()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates these fields; it hides the pointer and
        // frame, which are built visible.
        OnOverlayTapped(this, null);
    }

    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    private void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        // A scroll always closes an open tooltip before listeners see the event.
        OnOverlayTapped(sender, null);
        ContentScrolled?.Invoke(sender, e);
    }

    /// <summary>
    /// Hides the tooltip and the overlay that closes it.
    /// </summary>
    public void OnOverlayTapped(object sender, EventArgs e)
    {
        overlay.IsVisible = tooltipPointer.IsVisible = tooltipLayout.IsVisible = false;
    }

    private object LoadFootNoteTemplate()
    {
        var label = new Label { Style = GetResource("Label12RegularGray8Style") as Style };
        // Binds to the item itself, so each foot note item is shown as its own text.
        label.SetBinding(Label.TextProperty, new Binding("."));
        return label;
    }

    private View CreatePolicyFieldView()
    {
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5
        };
        // FindResource throws on a missing key, unlike GetResource, which gives null.
        grid.SetBinding(IsVisibleProperty, new Binding("Hidden", converter: (IValueConverter)FindResource("InverseBoolean")));

        var name = new Label { Style = GetResource("Label12RegularGray8Style") as Style };
        name.SetBinding(Label.TextProperty, new Binding("FieldName"));
        grid.Children.Add(name);

        var tooltipIcon = new Image { Source = ImageSource.FromFile("info_icon.png"), HeightRequest = 16, VerticalOptions = LayoutOptions.Start };
        Grid.SetColumn(tooltipIcon, 1);
        tooltipIcon.SetBinding(IsVisibleProperty, new Binding("HasTooltip"));
        var tap = new TapGestureRecognizer();
        tap.Tapped += OnTooltipTapped;
        tooltipIcon.GestureRecognizers.Add(tap);
        grid.Children.Add(tooltipIcon);

        var value = new Label { Style = GetResource("Label14BoldGray9WhiteStyle") as Style, HorizontalTextAlignment = TextAlignment.End };
        Grid.SetColumn(value, 2);
        value.SetBinding(Label.TextProperty, new Binding("FieldValue"));
        grid.Children.Add(value);
        return grid;
    }

    /// <summary>
    /// Shows the field's tooltip under its icon, with the pointer at the icon.
    /// </summary>
    private void OnTooltipTapped(object sender, TappedEventArgs e)
    {
        if (sender is not View icon || icon.BindingContext is not Models.Field field)
            return;

        double x = 0, y = 0;
        // Adds each ancestor's offset up to, but not including, the scroll content grid, giving
        // the icon's position in the grid that also holds the pointer and frame.
        for (Microsoft.Maui.Controls.Element element = icon; element is VisualElement visual && element != scrollView.Content; element = element.Parent)
        {
            x += visual.X;
            y += visual.Y;
        }

        tooltipLabel.Text = field.Tooltip;
        // The polygon is 32 wide with its tip at 16, so subtracting 16 centres the tip on the
        // icon: an icon at x 200 and 16 wide gives a left margin of 192 and a tip at 208. The
        // frame starts 20 below the icon's bottom, where the 20-high pointer ends.
        tooltipPointer.Margin = new Thickness(x + icon.Width / 2 - 16, y + icon.Height, 0, 0);
        tooltipLayout.Margin = new Thickness(10, y + icon.Height + 20, 10, 0);
        overlay.IsVisible = tooltipPointer.IsVisible = tooltipLayout.IsVisible = true;
    }

    /// <summary>
    /// Returns null when there is no current application or the key is missing, so callers receive
    /// null colours and styles rather than an exception.
    /// </summary>
    private static object GetResource(string key)
    {
        object value = null;
        Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// A resource that exists but is not a Color also yields null.
    /// </summary>
    private static Color GetColor(string key)
    {
        return GetResource(key) as Color;
    }

    private void InitializeComponent()
    {
        scrollView = new ScrollView();
        AutomationProperties.SetIsInAccessibleTree(scrollView, true);
        scrollView.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.IsClippedToBoundsProperty, true);
        scrollView.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(0));
        scrollView.Scrolled += OnContentScrolled;

        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Padding = new Thickness(10, 10, 10, 100)
        };
        AutomationProperties.SetIsInAccessibleTree(grid, true);
        grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("Gray1"), GetColor("Black"));

        var subSectionList = new CustomListView();
        Grid.SetRow(subSectionList, 0);
        AutomationProperties.SetIsInAccessibleTree(subSectionList, true);
        subSectionList.SetBinding(CustomListView.ItemSourceProperty, "SubSections");
        subSectionList.ItemSpacing = 10;
        subSectionList.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(0));
        subSectionList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(CreatePolicySectionView));
        grid.Children.Add(subSectionList);

        var footNoteList = new CustomListView();
        Grid.SetRow(footNoteList, 1);
        AutomationProperties.SetIsInAccessibleTree(footNoteList, true);
        footNoteList.SetBinding(VisualElement.IsVisibleProperty, "HasFootNotes");
        footNoteList.SetBinding(CustomListView.ItemSourceProperty, "FootNotes");
        footNoteList.ItemSpacing = 10;
        footNoteList.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(0));
        footNoteList.Margin = new Thickness(10, 15, 10, 10);
        footNoteList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(LoadFootNoteTemplate));
        grid.Children.Add(footNoteList);

        overlay = new BoxView
        {
            Color = Colors.Transparent,
            IsVisible = false
        };
        Grid.SetRowSpan(overlay, 2);
        var overlayTap = new TapGestureRecognizer();
        overlayTap.Tapped += OnOverlayTapped;
        overlay.GestureRecognizers.Add(overlayTap);
        grid.Children.Add(overlay);

        tooltipPointer = new Polygon
        {
            Points = new PointCollection
            {
                new Point(16, 0),
                new Point(0, 20),
                new Point(32, 20)
            },
            StrokeThickness = 0,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRowSpan(tooltipPointer, 2);
        tooltipPointer.SetAppTheme<Brush>(Shape.FillProperty, new SolidColorBrush(GetColor("Dark1")), new SolidColorBrush(GetColor("Gray2")));
        grid.Children.Add(tooltipPointer);

        tooltipLayout = new Frame
        {
            CornerRadius = 10,
            HasShadow = false,
            Margin = new Thickness(10, 0),
            Padding = new Thickness(20, 15),
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRowSpan(tooltipLayout, 2);
        tooltipLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetColor("Dark1"), GetColor("Gray2"));
        tooltipLayout.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BorderColorProperty, GetColor("Dark1"), GetColor("Gray2"));

        tooltipLabel = new Label
        {
            LineHeight = 1.1,
            Style = GetResource("Label12RegularGray8Style") as Style
        };
        tooltipLabel.SetAppThemeColor(Label.TextColorProperty, GetColor("Gray2"), GetColor("Gray9"));

        tooltipLayout.Content = tooltipLabel;
        grid.Children.Add(tooltipLayout);

        scrollView.Content = grid;
        Content = scrollView;
    }
}
