using System.Globalization;

namespace NordaVo.Controls;

/// <summary>
/// A one-way converter from a function, for the bindings the controls build in code.
/// </summary>
internal class FuncConverter<TSource, TTarget> : IValueConverter
{
    private readonly Func<TSource, TTarget> convert;

    public FuncConverter(Func<TSource, TTarget> convert)
    {
        this.convert = convert;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is TSource source ? convert(source) : default(TTarget);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
