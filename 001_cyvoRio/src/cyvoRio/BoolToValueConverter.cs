/*
 * Maps a bool binding value to one of two settable values of type T, and the closed subclasses for
 * int, double and string give concrete types that XAML can declare as resources. Conversion runs
 * one way only.
 */
namespace cyvoRio
{
    using System;
    using System.Windows.Data;
    using System.Globalization;

    /// <summary>
    /// Converts a bool value to another value
    /// </summary>
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T FalseValue { get; set; }
        public T TrueValue { get; set; }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives FalseValue; any other value must be a bool, because it is cast
            // directly.
            if (null == value)
                return FalseValue;

            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use these converters must be one-way, because converting back always
            // throws.
            throw new NotSupportedException();
        }
    }

    public class BoolToIntConverter : BoolToValueConverter<int>
    {

    }

    public class BoolToDoubleConverter : BoolToValueConverter<double>
    {

    }

    public class BoolToStringConverter : BoolToValueConverter<string>
    {

    }
}
