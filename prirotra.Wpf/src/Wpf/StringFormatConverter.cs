/*
 * Multi-value converter that formats its first bound value, a format string, with the remaining
 * values as arguments.
 */
using prirotra.DotNet;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace prirotra.Wpf
{
    public class StringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values ("{0} of {1}", 3, 5) give "3 of 5". A missing or non-string format, or a
            // failing Format call, is traced and yields Binding.DoNothing, so the target keeps its
            // value.
            try
            {
                Preconditions.Require(values, nameof(values));
                Preconditions.Require(values[0] is string, "first value is string");
                var args = values.Skip(1).ToArray();
                return string.Format((string)values[0], args);
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            Preconditions.Require(targetTypes, "targetTypes");
            Preconditions.Require(targetTypes.Length > 1, "targetTypes has at least 2 items");
            // The format binding gets nothing back and only the second target receives the edited
            // value, converted to its type; at least two targets are required.
            return new object[]
            {
                    Binding.DoNothing,
                    System.Convert.ChangeType(value, targetTypes[1]),
            };
        }
    }
}
