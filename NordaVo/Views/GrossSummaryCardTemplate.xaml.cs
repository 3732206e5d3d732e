/*
 * Backs a reusable ContentView whose layout is declared in XAML.
 */
namespace NordaVo.Views
{
    public partial class GrossSummaryCardTemplate: ContentView
    {
        public GrossSummaryCardTemplate()
        {
            // Builds the XAML-declared content; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
