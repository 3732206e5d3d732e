using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class InforcePolicyDetailsTabTemplate : ContentView
{
	/// <summary>
	/// Header taps toggle the bound section's IsExpanded. The card's visibility bindings all read
	/// that property, so this flip is what opens or closes the body. A sender whose context is not
	/// a SubSection is ignored.
	/// </summary>
	void OnExpandCollapseTapped(object sender, TappedEventArgs e)
	{
		// The tapped header's card is the section it toggles.
		if (((BindableObject)sender).BindingContext is SubSection section)
			section.IsExpanded = !section.IsExpanded;
	}

	/// <summary>
	/// Looks the key up in this view's own resources first and falls back to the application-wide
	/// dictionary, so a local entry overrides a global one with the same key.
	/// </summary>
	object FindResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;

		return Application.Current.Resources[key];
	}

	/// <summary>
	/// Builds one section card in code. Every binding resolves against the inherited binding
	/// context, which should supply Hidden, Title, IsExpanded, Fields, FootNote and HasFootNote.
	/// </summary>
	View CreatePolicySectionView()
	{
		var border = new Border
		{
			Style = (Style)FindResource("BorderWhiteDark1Corner10Style"),
			Padding = new Thickness(15)
		};
		// The whole card shows only while Hidden is false, through the InverseBoolean converter.
		border.SetBinding(IsVisibleProperty, new Binding("Hidden", converter: (IValueConverter)FindResource("InverseBoolean")));

		// Rows hold the header, separator, field list and footnote, in that order.
		var grid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			},
			RowSpacing = 0
		};
		AutomationProperties.SetIsInAccessibleTree(grid, true);

		var header = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto)
			}
		};
		Grid.SetRow(header, 0);
		AutomationProperties.SetIsInAccessibleTree(header, true);

		// The gesture sits on the whole header row, so tapping the title also toggles the section,
		// not just the icon.
		var tap = new TapGestureRecognizer();
		tap.Tapped += OnExpandCollapseTapped;
		header.GestureRecognizers.Add(tap);

		var title = new Label
		{
			Style = (Style)FindResource("Label14BoldGray9WhiteStyle"),
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(title, 0);
		title.SetBinding(Label.TextProperty, new Binding("Title"));
		header.Children.Add(title);

		var expandImage = new Image
		{
			Source = ImageSource.FromFile("plus_icon.png"),
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(expandImage, 1);
		AutomationProperties.SetIsInAccessibleTree(expandImage, true);
		AutomationProperties.SetName(expandImage, "Expand button, double tap to expand.");
		// The plus and minus icons share column 1 and have opposite bindings, so exactly one
		// shows. IsExpanded false shows plus, and true shows minus.
		expandImage.SetBinding(IsVisibleProperty, new Binding("IsExpanded", converter: (IValueConverter)FindResource("InverseBoolean")));
		header.Children.Add(expandImage);

		var collapseImage = new Image
		{
			Source = ImageSource.FromFile("minus_icon.png"),
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(collapseImage, 1);
		AutomationProperties.SetIsInAccessibleTree(collapseImage, true);
		AutomationProperties.SetName(collapseImage, "Collapse button, double tap to collapse.");
		collapseImage.SetBinding(IsVisibleProperty, new Binding("IsExpanded"));
		header.Children.Add(collapseImage);

		grid.Children.Add(header);

		var separator = new BoxView
		{
			Style = (Style)FindResource("SeparatorGray3Gray9Style"),
			Margin = new Thickness(0, 15)
		};
		Grid.SetRow(separator, 1);
		separator.SetBinding(IsVisibleProperty, new Binding("IsExpanded"));
		grid.Children.Add(separator);

		var fieldList = new CustomListView
		{
			ItemSpacing = 15,
			Padding = new Thickness(5, 0)
		};
		Grid.SetRow(fieldList, 2);
		AutomationProperties.SetIsInAccessibleTree(fieldList, true);
		fieldList.SetBinding(IsVisibleProperty, new Binding("IsExpanded"));
		fieldList.SetBinding(CustomListView.ItemSourceProperty, new Binding("Fields"));
		// Each item in Fields gets its view from CreatePolicyFieldView.
		fieldList.SetValue(CustomListView.ItemTemplateProperty, new DataTemplate(CreatePolicyFieldView));
		grid.Children.Add(fieldList);

		var footNote = new Label
		{
			Style = (Style)FindResource("Label12BoldGray9Gray2Style"),
			Margin = new Thickness(0, 20, 0, 0)
		};
		Grid.SetRow(footNote, 3);
		// The footnote does not depend on IsExpanded, so it stays visible under a collapsed header
		// whenever HasFootNote is true.
		footNote.SetBinding(IsVisibleProperty, new Binding("HasFootNote"));
		footNote.SetBinding(Label.TextProperty, new Binding("FootNote"));
		grid.Children.Add(footNote);

		border.Content = grid;
		return border;
	}
}
