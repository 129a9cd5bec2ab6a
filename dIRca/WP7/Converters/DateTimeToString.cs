/*
 * One-way binding converter that turns a boxed DateTime into text, using the binding's
 * ConverterParameter as the format string and the binding culture for formatting.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace dIRca.WP7.Converters {
    /// <summary>
    /// Convert Date and Time to Text
    /// </summary>
    public class DateTimeToString : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // With no parameter the value's default culture format is used; a non-string parameter
            // becomes a null format, which DateTime also formats with its general pattern. A value
            // that is not a DateTime fails the cast and throws.
            if(parameter == null) {
                return ((DateTime)value).ToString(culture);
            }
            return ((DateTime)value).ToString(parameter as string, culture);
        }

        /// <summary>
        /// Reverse conversion is refused, so bindings using this converter must not write text back
        /// into a DateTime.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
