/*
 * Marks FilterLayout for compiled XAML and nests a private Holder type with an empty constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
[XamlFilePath("Views/Common/Filter/FilterLayout.xaml")]
public partial class FilterLayout : ContentView
{
    private sealed partial class Holder
    {
        /// <summary>
        /// Holder is built without arguments and sets no state.
        /// </summary>
        public Holder()
        {
        }
    }
}
