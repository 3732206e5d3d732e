/*
 * Declares a private sealed class nested in FilterLayout, with no members beyond a public
 * parameterless constructor.
 */
using CommunityToolkit.Maui.Views;

namespace NordaVo.Views;

public partial class FilterLayout : ContentView
{
    private sealed class FilterContext
    {
        public FilterContext()
        {
        }
    }
}
