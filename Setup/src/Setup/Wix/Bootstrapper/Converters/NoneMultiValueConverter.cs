/*
 * Multi-binding converter that negates the "any true" test: it yields true only when no bound
 * value is a boxed true, so an empty array gives true. It works one way only: ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Setup.Wix.Bootstrapper.Converters
{
    public class NoneMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return !values.Any(value => value is bool && (bool)value);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("NoneMultiConverter is a OneWay converter.");
        }
    }
}
