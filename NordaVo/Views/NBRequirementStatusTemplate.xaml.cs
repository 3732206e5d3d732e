/*
 * Code-behind for a MAUI content view whose layout is defined in XAML compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NBRequirementStatusTemplate : ContentView
    {
        public NBRequirementStatusTemplate()
        {
            // Builds the XAML-declared elements; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
