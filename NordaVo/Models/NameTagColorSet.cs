using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    /// <summary>
    /// Name tag color set
    /// </summary>
    public class NameTagColorSet
    {
        /// <summary>
        /// Gets or sets the color of the fill.
        /// </summary>
        public Color FillColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        public Color TextColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the dark mode.
        /// </summary>
        public Color DarkModeColor { get; set; }
    }
}
