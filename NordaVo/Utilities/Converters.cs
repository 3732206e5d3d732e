/*
 * Value converters for bindings that turn bools, texts, numbers and dates into display values.
 * Every numeric converter first reduces its input to a double through NumberFormat.ToNumber, then
 * formats it with ToAmountFormat from Helpers, a "#,##0.##" pattern, or NumberFormat.ToShortForm.
 * For ToShortForm, the converter adds the sign and passes only the absolute value.
 * UpdatedTimeConverter reads dates through the ToDate extension and measures them against the
 * local clock. Only InverseBooleanConverter converts back; the rest throw NotSupportedException,
 * so they suit one-way bindings only.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Gets the opposite of a bool.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Null or any non-bool value counts as false, so it gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool flag && flag);
    }

    /// <summary>
    /// Gets true for a text that is not blank.
    /// </summary>
    public class StringBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value?.ToString());

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Gets an amount as "$1,234.56".
    /// </summary>
    public class AmountFormatConverter : IValueConverter
    {
        /// <summary>
        /// With the defaults of ToAmountFormat, -1234.5 gives "-$1,234.50", and a text that is not
        /// a number gives "$0.00".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => NumberFormat.ToNumber(value).ToAmountFormat();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Gets a number as "1,234.5".
    /// </summary>
    public class NumberFormatConverter : IValueConverter
    {
        /// <summary>
        /// A number such as 1234.567 gives "1,234.57", and 5.0 gives "5", since "#" drops zero
        /// decimals.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => NumberFormat.ToNumber(value).ToString("#,##0.##", CultureInfo.InvariantCulture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Gets an amount in short form, as "$1.2K" or "$3.5M".
    /// </summary>
    public class AmountShortFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double amount = NumberFormat.ToNumber(value);
            // ToShortForm handles only non-negative numbers, so the sign goes in front here. For
            // example, -1240 becomes 1240, which gives "1.2K", and the result is "-$1.2K".
            return $"{(amount < 0 ? "-" : string.Empty)}${NumberFormat.ToShortForm(Math.Abs(amount))}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Gets a number in short form, as "1.2K" or "3.5M".
    /// </summary>
    public class NumberShortFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number = NumberFormat.ToNumber(value);
            return $"{(number < 0 ? "-" : string.Empty)}{NumberFormat.ToShortForm(Math.Abs(number))}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Gets how long ago a date and time was, as "Updated 5 minutes ago".
    /// </summary>
    public class UpdatedTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A blank or unparsable text, or null, gives DateTime.MinValue through ToDate, which
            // the next check turns into an empty text.
            DateTime updated = value is DateTime date ? date : (value?.ToString()).ToDate();
            if (updated == DateTime.MinValue)
            {
                return string.Empty;
            }

            // A time later than now gives a negative age, which falls under "just now".
            TimeSpan age = DateTime.Now - updated;
            if (age.TotalMinutes < 1)
            {
                return "Updated just now";
            }

            if (age.TotalHours < 1)
            {
                // The cast drops the fraction, so 90 seconds (1.5 minutes) reads "1 minute".
                return $"Updated {(int)age.TotalMinutes} minute{((int)age.TotalMinutes == 1 ? string.Empty : "s")} ago";
            }

            if (age.TotalDays < 1)
            {
                return $"Updated {(int)age.TotalHours} hour{((int)age.TotalHours == 1 ? string.Empty : "s")} ago";
            }

            // At a day or more, the date itself shows instead of an age.
            return $"Updated {updated.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The number parsing and short form that the converters share.
    /// </summary>
    internal static class NumberFormat
    {
        internal static double ToNumber(object value)
        {
            return value switch
            {
                null => 0,
                double number => number,
                IConvertible convertible when value is not string => System.Convert.ToDouble(convertible, CultureInfo.InvariantCulture),
                _ => double.TryParse(value.ToString().Replace("$", string.Empty).Replace(",", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) ? parsed : 0
            };
        }

        internal static string ToShortForm(double number)
        {
            // Arms run in order from the largest unit down. For example, 1,240,000 divided by
            // 1,000,000 is 1.24, which "0.#" makes "1.2M". Values under 1000 keep up to two
            // decimals, so 12.3 gives "12.3".
            return number switch
            {
                >= 1_000_000_000 => (number / 1_000_000_000).ToString("0.#", CultureInfo.InvariantCulture) + "B",
                >= 1_000_000 => (number / 1_000_000).ToString("0.#", CultureInfo.InvariantCulture) + "M",
                >= 1_000 => (number / 1_000).ToString("0.#", CultureInfo.InvariantCulture) + "K",
                _ => number.ToString("0.##", CultureInfo.InvariantCulture)
            };
        }
    }
}
