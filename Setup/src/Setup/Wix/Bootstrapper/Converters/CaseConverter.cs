/*
 * Value converter that changes the letter case of a bound string according to Case, which defaults
 * to Upper and can be set from markup. A non-string value, including null, becomes an empty
 * string. ToLower and ToUpper use the current culture, not the culture argument. Converting back
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Setup.Wix.Bootstrapper.Converters
{
    public class CaseConverter : IValueConverter
    {
        public CaseConverter()
        {
            Case = CharacterCasing.Upper;
        }

        public CharacterCasing Case { get; set; }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (str != null)
            {
                switch (Case)
                {
                    case CharacterCasing.Lower:
                        return str.ToLower();
                    case CharacterCasing.Normal:
                        return str;
                    case CharacterCasing.Upper:
                        return str.ToUpper();
                    default:
                        // Values outside the three named CharacterCasing members pass the string
                        // through unchanged.
                        return str;
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
