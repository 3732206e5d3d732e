using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NordaVo.Controls;
using NordaVo.Helpers;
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
        subSectionList.SetValue(Layout.PaddingProperty, new Thickness(0));
        subSectionList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(LoadSubSectionTemplate));
        grid.Children.Add(subSectionList);

        var footNoteList = new CustomListView();
        Grid.SetRow(footNoteList, 1);
        AutomationProperties.SetIsInAccessibleTree(footNoteList, true);
        footNoteList.SetBinding(VisualElement.IsVisibleProperty, "HasFootNotes");
        footNoteList.SetBinding(CustomListView.ItemSourceProperty, "FootNotes");
        footNoteList.ItemSpacing = 10;
        footNoteList.SetValue(Layout.PaddingProperty, new Thickness(0));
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
        tooltipLayout.SetAppThemeColor(Frame.BorderColorProperty, GetColor("Dark1"), GetColor("Gray2"));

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
