// Stand-in for SkiaSharp.Views.Maui (not served by NuGet here): the colour conversion the app calls.
using Microsoft.Maui.Graphics;

namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// Conversions between MAUI and SkiaSharp types.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Gets the SkiaSharp colour of a MAUI colour.
        /// </summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255), (byte)(color.Alpha * 255));
        }
    }
}
