/*
 * Code-behind for a MAUI ContentView whose visual content is declared in paired XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace NordaVo.Controls
{
    public partial class ChartValueMarker : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared children, so it must run at construction.
        /// </summary>
        public ChartValueMarker()
            => InitializeComponent();
    }
}
