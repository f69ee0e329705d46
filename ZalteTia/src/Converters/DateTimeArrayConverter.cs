using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalteTia.Converters
{
    /// <summary>
    /// Packs the start and end pickers' values into the DateTime[2] that InqueryByDateCommand takes.
    /// </summary>
    public class DateTimeArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2 && values[0] is DateTime && values[1] is DateTime)
            {
                return new DateTime[] { (DateTime)values[0], (DateTime)values[1] };
            }
            // When either picker has no DateTime value, the command parameter is null rather than
            // a partial array.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only, so a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
