/*
 * Reusable ContentView with no logic of its own; InitializeComponent builds its layout from XAML.
 */
namespace NordaVo.Views;

public partial class WritingAgentItemTemplate : ContentView
{
	public WritingAgentItemTemplate()
	{
		InitializeComponent();
    }
}
