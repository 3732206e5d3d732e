namespace NordaVo.Controls;

/// <summary>
/// The scroll view of the tab contents that report their scrolling to the page.
/// </summary>
public class CustomScrollView : ScrollView
{
}
