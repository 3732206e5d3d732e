/*
 * Code-behind for a build-time-compiled XAML resource dictionary; construction loads its
 * resources.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
