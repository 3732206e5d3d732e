/*
 * An immutable chart value with a title, a numeric size and a colour, which the constructor also
 * stores as a SkiaSharp colour.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class ChartData
    {
        public ChartData(double value, Xamarin.Forms.Color color, string title = "")
        {
            Title = title;
            Value = value;
            Color = color;
             
            // The conversion is done once here. Because the setters are private, Color and SKColor
            // cannot drift apart.
            SKColor = color.ToSKColor();
        }

        public string Title { get; private set; }
        public double Value { get; private set; }
        public Xamarin.Forms.Color Color { get; private set; }
        public SkiaSharp.SKColor SKColor { get; private set; }
    }
}
