// Stand-in for CommunityToolkit.Maui (not served by NuGet here): the converter that gives a colour's
// inverse.
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Converters
{
    /// <summary>
    /// Gets the inverse of a colour: each of red, green and blue from its opposite, alpha kept.
    /// </summary>
    public class ColorToInverseColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color color ? new Color(1 - color.Red, 1 - color.Green, 1 - color.Blue, color.Alpha) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }
}
