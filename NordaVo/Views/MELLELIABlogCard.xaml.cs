/*
 * Code-behind for a MAUI view whose XAML layout is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MELLELIABlogCard : ContentView {

        public MELLELIABlogCard() {
            // Builds the XAML-declared children, so named elements exist only after this call.
            InitializeComponent();
        }

    };

};
