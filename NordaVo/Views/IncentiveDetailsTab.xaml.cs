/*
 * Builds, in code, the view tree of a scrollable incentive details tab. At the top is a
 * freeze-note card, shown only when the bound item has a freeze note. Below it come Qualification,
 * Quota and Credits cards, each holding bound lists of key/value rows, and a closing disclaimer.
 * Binding paths begin with IncentiveItem and resolve against the BindingContext the tab inherits.
 * Inner scroll events are re-raised as ContentScrolled, and the ScrollView is exposed through
 * ContentScrollView.
 */
using NordaVo.Controls;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class IncentiveDetailsTab : ContentView
{
    /// <summary>
    /// Assigned near the end of InitializeComponent, which the constructor calls, so it is set on
    /// every constructed instance.
    /// </summary>
    ScrollView scrollView;

	public IncentiveDetailsTab()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Builds the tree top down; the bottom padding of 100 leaves space under the disclaimer at the
    /// end of the scroll.
    /// </summary>
    void InitializeComponent()
    {
        var content = new StackLayout
        {
            Padding = new Thickness(10, 15, 10, 100),
            Spacing = 10
        };
        AutomationProperties.SetIsInAccessibleTree(content, true);
        content.SetAppTheme<object>(VisualElement.BackgroundColorProperty, FromResources("Gray1"), FromResources("Black"));

        var freezeNoteLabel = new Label
        {
            Style = (Style)FromResources("Label12RegularRed1Style")
        };
        freezeNoteLabel.SetBinding(Label.TextProperty, "IncentiveItem.FreezeNote");

        var freezeNoteFrame = new Frame
        {
            Style = (Style)FromResources("FrameWhiteDark1Shadowless10Style"),
            Padding = new Thickness(10),
            Content = freezeNoteLabel
        };
        AutomationProperties.SetIsInAccessibleTree(freezeNoteFrame, true);
        freezeNoteFrame.SetAppTheme<object>(VisualElement.BackgroundColorProperty, FromResources("FadedRed1"), FromResources("Gray2"));
        freezeNoteFrame.SetBinding(VisualElement.IsVisibleProperty, "IncentiveItem.HasFreezeNote");
        content.Children.Add(freezeNoteFrame);

        var qualificationGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Padding = new Thickness(0),
            ColumnSpacing = 4,
            RowSpacing = 10
        };
        AutomationProperties.SetIsInAccessibleTree(qualificationGrid, true);

        var incentiveColor = new CircularView
        {
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 0, -2)
        };
        incentiveColor.SetValue(CircularView.DiameterProperty, 10d);
        incentiveColor.SetBinding(CircularView.FillColorProperty, "IncentiveItem.IncentiveColor");
        Grid.SetRow(incentiveColor, 0);
        Grid.SetColumn(incentiveColor, 0);
        qualificationGrid.Children.Add(incentiveColor);

        var qualificationTitle = CreateSectionTitle("Qualification");
        Grid.SetRow(qualificationTitle, 0);
        Grid.SetColumn(qualificationTitle, 1);
        qualificationGrid.Children.Add(qualificationTitle);

        var summaryList = CreateList("IncentiveItem.IncentiveSummary",
            new DataTemplate(new QualificationItemTemplate { root = this }.LoadDataTemplate));
        Grid.SetRow(summaryList, 1);
        Grid.SetColumnSpan(summaryList, 2);
        qualificationGrid.Children.Add(summaryList);

        content.Children.Add(CreateSectionFrame(qualificationGrid));

        var quotaGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Padding = new Thickness(0),
            RowSpacing = 10
        };
        AutomationProperties.SetIsInAccessibleTree(quotaGrid, true);

        var quotaTitle = CreateSectionTitle("Quota");
        Grid.SetRow(quotaTitle, 0);
        quotaGrid.Children.Add(quotaTitle);

        var quotaList = CreateList("IncentiveItem.QuotaInfo",
            new DataTemplate(new QuotaItemTemplate { root = this }.LoadDataTemplate));
        Grid.SetRow(quotaList, 1);
        quotaGrid.Children.Add(quotaList);

        content.Children.Add(CreateSectionFrame(quotaGrid));

        var creditsGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Padding = new Thickness(0),
            RowSpacing = 10
        };
        AutomationProperties.SetIsInAccessibleTree(creditsGrid, true);

        var creditsTitle = CreateSectionTitle("Credits");
        Grid.SetRow(creditsTitle, 0);
        creditsGrid.Children.Add(creditsTitle);

        var creditsList = CreateList("IncentiveItem.CreditsInfo",
            new DataTemplate(new CreditsItemTemplate { root = this }.LoadDataTemplate));
        Grid.SetRow(creditsList, 1);
        creditsGrid.Children.Add(creditsList);

        var separator = new BoxView
        {
            Style = (Style)FromResources("SeparatorGray3Gray9Style"),
            Margin = new Thickness(0, 0, 0, 3)
        };
        Grid.SetRow(separator, 2);
        creditsGrid.Children.Add(separator);

        var creditsAdditionalList = CreateList("IncentiveItem.CreditsAdditionalInfo",
            new DataTemplate(new CreditsAdditionalItemTemplate { root = this }.LoadDataTemplate));
        Grid.SetRow(creditsAdditionalList, 3);
        creditsGrid.Children.Add(creditsAdditionalList);

        content.Children.Add(CreateSectionFrame(creditsGrid));

        content.Children.Add(new Label
        {
            Style = (Style)FromResources("Label12RegularGray9Gray6Style"),
            Text = "Eligibility is subject to your agency's participation in the program. Complete qualification requirements are available in program flyers. Contoso Financial reserves the right to deteremine eligibility and qualification of its incentives programs.",
            Margin = new Thickness(10)
        });

        scrollView = new ScrollView
        {
            IsClippedToBounds = true,
            Padding = new Thickness(0),
            Content = content
        };
        AutomationProperties.SetIsInAccessibleTree(scrollView, true);
        scrollView.Scrolled += OnContentScrolled;

        Content = scrollView;
    }

    /// <summary>
    /// The ResourceDictionary indexer throws KeyNotFoundException for a missing key, so every style
    /// and colour key used here must be defined in the application resources.
    /// </summary>
    static object FromResources(string key) => Application.Current.Resources[key];

    static Frame CreateSectionFrame(View content)
    {
        var frame = new Frame
        {
            Style = (Style)FromResources("FrameWhiteDark1Shadowless10Style"),
            Padding = new Thickness(15),
            Content = content
        };
        AutomationProperties.SetIsInAccessibleTree(frame, true);
        return frame;
    }

    static Label CreateSectionTitle(string text)
    {
        return new Label
        {
            Style = (Style)FromResources("Label14BoldDark1Gray2Style"),
            Text = text
        };
    }

    /// <summary>
    /// ItemSource binds to a path relative to the inherited BindingContext, so every list updates
    /// when IncentiveItem changes.
    /// </summary>
    static CustomListView CreateList(string itemsPath, DataTemplate itemTemplate)
    {
        var list = new CustomListView
        {
            ItemSpacing = 10,
            Padding = new Thickness(0)
        };
        AutomationProperties.SetIsInAccessibleTree(list, true);
        list.SetBinding(CustomListView.ItemSourceProperty, itemsPath);
        list.SetValue(CustomListView.ItemTemplateProperty, itemTemplate);
        return list;
    }

    void OnContentScrolled(object sender, ScrolledEventArgs e)
    {
        // The sender is passed on unchanged, so handlers receive the ScrollView rather than this
        // tab.
        ContentScrolled?.Invoke(sender, e);
    }

    public ScrollView ContentScrollView => scrollView;

    public event EventHandler<ScrolledEventArgs> ContentScrolled;

    /// <summary>
    /// One key and value row of an incentive dictionary, the value in the given style.
    /// </summary>
    static View CreateKeyValueRow(string valueStyle)
    {
        // The star column gives the key the remaining width, and the auto column sizes to the
        // value text.
        var grid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            ColumnSpacing = 10
        };
        var key = new Label { Style = (Style)FromResources("Label12RegularGray9Gray6Style") };
        key.SetBinding(Label.TextProperty, "Key");
        grid.Children.Add(key);
        var value = new Label { Style = (Style)FromResources(valueStyle), HorizontalTextAlignment = TextAlignment.End };
        value.SetBinding(Label.TextProperty, "Value");
        Grid.SetColumn(value, 1);
        grid.Children.Add(value);
        return grid;
    }

    /// <summary>
    /// These four factory classes differ only in the style of the value label.
    /// </summary>
    class QualificationItemTemplate
    {
        public IncentiveDetailsTab root;
        public object LoadDataTemplate() => CreateKeyValueRow("Label12BoldDark1Gray2Style");
    }

    class QuotaItemTemplate
    {
        public IncentiveDetailsTab root;
        public object LoadDataTemplate() => CreateKeyValueRow("Label12BoldDark1Gray2Style");
    }

    class CreditsItemTemplate
    {
        public IncentiveDetailsTab root;
        public object LoadDataTemplate() => CreateKeyValueRow("Label12BoldGreen1Style");
    }

    class CreditsAdditionalItemTemplate
    {
        public IncentiveDetailsTab root;
        public object LoadDataTemplate() => CreateKeyValueRow("Label12BoldGray9Gray2Style");
    }
}
