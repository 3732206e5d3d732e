/*
 * Three colours for a name tag: fill, text and a dark-mode colour.
 */
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class NameTagColorSet
    {
        public Color FillColor { get; set; }
        public Color TextColor { get; set; }
        public Color DarkModeColor { get; set; }
    }
}
