/*
 * Builds the filter view from its XAML markup, then calls InitValues once those XAML-created
 * elements exist.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace NordaVo.Views;

public partial class FilterLayout : ContentView
{
	public FilterLayout()
	{
		InitializeComponent();
        this.InitValues();
    }
}
