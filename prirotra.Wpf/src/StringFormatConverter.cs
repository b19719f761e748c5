/*
 * Multi-binding converter that treats the first bound value as a composite format string and the
 * rest as its arguments: "{0} of {1}" with 3 and 10 gives "3 of 10".
 */
using System;

using System.Windows.Data;
using System.Globalization;
using System.Linq;

using prirotra.DotNet;

namespace prirotra.Wpf
{
    public class StringFormatConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                ErrorHandling.Require(values, "values");
                ErrorHandling.Require(values[0] is string, "first value is string");
                var otherValues = values.Skip(1).ToArray();
                // string.Format here uses the thread's current culture, not the culture argument.
                return string.Format((string)values[0], otherValues);
            }
            catch (Exception e)
            {
                // Failures are reported, and DoNothing keeps the target's current value instead of
                // breaking the binding.
                ErrorHandling.DealMessageError(e);
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            ErrorHandling.Require(targetTypes, "targetTypes");
            ErrorHandling.Require(targetTypes.Length > 1, "targetTypes has at least 2 items");

            // The format binding is left alone, and the edited value is converted to the type of
            // the first argument binding, which alone receives it.
            return new object[] { Binding.DoNothing, System.Convert.ChangeType(value, targetTypes[1]) }; ;
        }
    }
}
