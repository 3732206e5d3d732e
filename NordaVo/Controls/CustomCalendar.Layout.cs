using Microsoft.Maui.Controls.Shapes;
using NordaVo.Models;

namespace NordaVo.Controls;
public partial class CustomCalendar : ContentView
{
	private Label titleLabel;
	private Label headerLabel;
	private CollectionView weeksHeader;
	private CollectionView daySelection;
	private CollectionView yearMonthSelection;
	private CustomButton cancelButton;
	private CustomButton doneButton;

	/// <summary>
	/// Returns default when no application is running or the key is absent; a stored value of
	/// another type makes the cast throw.
	/// </summary>
	private static T GetResource<T>(string key)
	{
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
			return (T)value;
		return default;
	}

	/// <summary>
	/// Builds the view in code; the four-column year-month grid starts hidden below the
	/// seven-column day grid.
	/// </summary>
	private void InitializeComponent()
	{
		var white = GetResource<Color>("White");
		var dark1 = GetResource<Color>("Dark1");

		var root = new VerticalStackLayout
		{
			Padding = new Thickness(0, 20, 0, 0),
			Spacing = 10,
			VerticalOptions = LayoutOptions.EndAndExpand
		};
		root.SetAppThemeColor(VisualElement.BackgroundColorProperty, white, dark1);

		titleLabel = new Label
		{
			StyleId = "titleLabel",
			Style = GetResource<Style>("Label12BoldGray9WhiteStyle"),
			HorizontalOptions = LayoutOptions.Center
		};
		root.Children.Add(titleLabel);

		var separator = new BoxView
		{
			Style = GetResource<Style>("SeparatorGray3Gray9Style"),
			Margin = new Thickness(20, 5, 20, 0)
		};
		root.Children.Add(separator);

		var headerGrid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			},
			Padding = new Thickness(20, 5, 20, 0)
		};

		var leftButton = new CircularImageButton();
		Grid.SetColumn(leftButton, 0);
		leftButton.SetAppThemeColor(CircularImageButton.FillColorProperty, white, dark1);
		leftButton.SetValue(CircularImageButton.ImageSourceProperty, "navigationarrow_green.png");
		leftButton.Rotation = 180;
		leftButton.SetValue(CircularImageButton.DiameterProperty, 25d);
		leftButton.SetValue(CircularImageButton.ImageSizeProperty, 16d);
		leftButton.VerticalOptions = LayoutOptions.Center;
		leftButton.Tapped += OnLeftButtonTapped;
		headerGrid.Children.Add(leftButton);

		headerLabel = new Label
		{
			StyleId = "headerLabel",
			Style = GetResource<Style>("Label16BoldDark1WhiteStyle"),
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(headerLabel, 1);
		var headerTap = new TapGestureRecognizer();
		headerTap.Tapped += OnHeaderTapped;
		headerLabel.GestureRecognizers.Add(headerTap);
		headerGrid.Children.Add(headerLabel);

		var rightButton = new CircularImageButton();
		Grid.SetColumn(rightButton, 2);
		rightButton.SetAppThemeColor(CircularImageButton.FillColorProperty, white, dark1);
		rightButton.SetValue(CircularImageButton.ImageSourceProperty, "navigationarrow_green.png");
		rightButton.SetValue(CircularImageButton.DiameterProperty, 25d);
		rightButton.SetValue(CircularImageButton.ImageSizeProperty, 16d);
		rightButton.VerticalOptions = LayoutOptions.Center;
		rightButton.Tapped += OnRightButtonTapped;
		headerGrid.Children.Add(rightButton);

		root.Children.Add(headerGrid);

		weeksHeader = new CollectionView
		{
			StyleId = "weeksHeader",
			HeightRequest = 40,
			Margin = new Thickness(15, 0, 15, 0),
			ItemsLayout = new GridItemsLayout(7, ItemsLayoutOrientation.Vertical),
			ItemTemplate = new DataTemplate(CreateWeekHeaderItem)
		};
		root.Children.Add(weeksHeader);

		daySelection = new CollectionView
		{
			StyleId = "daySelection",
			HeightRequest = 240,
			Margin = new Thickness(15, -10, 15, 0),
			ItemsLayout = new GridItemsLayout(7, ItemsLayoutOrientation.Vertical),
			ItemTemplate = new DataTemplate(CreateDayItem)
		};
		root.Children.Add(daySelection);

		yearMonthSelection = new CollectionView
		{
			StyleId = "yearMonthSelection",
			HeightRequest = 280,
			Margin = new Thickness(10, 0, 10, 0),
			IsVisible = false,
			ItemsLayout = new GridItemsLayout(4, ItemsLayoutOrientation.Vertical),
			ItemTemplate = new DataTemplate(CreateYearMonthItem)
		};
		root.Children.Add(yearMonthSelection);

		var buttonGrid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			},
			RowDefinitions =
			{
				new RowDefinition(new GridLength(55))
			},
			Padding = new Thickness(0, 1, 0, 0),
			ColumnSpacing = 1
		};
		buttonGrid.SetAppThemeColor(VisualElement.BackgroundColorProperty, GetResource<Color>("Gray3"), GetResource<Color>("Gray9"));

		cancelButton = new CustomButton { StyleId = "cancelButton" };
		AutomationProperties.SetIsInAccessibleTree(cancelButton, true);
		AutomationProperties.SetName(cancelButton, "Cancel button, double tap to activate.");
		Grid.SetColumn(cancelButton, 0);
		cancelButton.SetValue(CustomButton.CornerRadiusProperty, 0d);
		cancelButton.SetAppThemeColor(CustomButton.BorderColorProperty, white, dark1);
		cancelButton.SetAppThemeColor(CustomButton.FillColorProperty, white, dark1);
		cancelButton.SetAppThemeColor(CustomButton.TextColorProperty, GetResource<Color>("Gray8"), white);
		cancelButton.SetValue(CustomButton.TextProperty, "CANCEL");
		cancelButton.Tapped += OnCloseTapped;
		buttonGrid.Children.Add(cancelButton);

		doneButton = new CustomButton { StyleId = "doneButton" };
		AutomationProperties.SetIsInAccessibleTree(doneButton, true);
		AutomationProperties.SetName(doneButton, "Done button, double tap to activate.");
		Grid.SetColumn(doneButton, 1);
		doneButton.SetValue(CustomButton.CornerRadiusProperty, 0d);
		doneButton.SetAppThemeColor(CustomButton.BorderColorProperty, white, dark1);
		doneButton.SetAppThemeColor(CustomButton.FillColorProperty, white, dark1);
		doneButton.TextColor = GetResource<Color>("Green1");
		doneButton.SetValue(CustomButton.TextProperty, "DONE");
		doneButton.SetValue(CustomButton.ButtonCommandParameterProperty, "DONE");
		doneButton.Tapped += OnDoneTapped;
		buttonGrid.Children.Add(doneButton);

		root.Children.Add(buttonGrid);

		Content = root;
	}
}
