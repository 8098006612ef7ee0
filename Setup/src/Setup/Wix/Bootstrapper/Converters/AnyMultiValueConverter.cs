/*
 * Multi-binding converter that yields true when at least one bound value is a boxed true. Non-bool
 * values count as false, and an empty array yields false. It works one way only: ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Setup.Wix.Bootstrapper.Converters
{
    public class AnyMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Any(value => value is bool && (bool)value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("AnyMultiConverter is a OneWay converter.");
        }
    }
}
