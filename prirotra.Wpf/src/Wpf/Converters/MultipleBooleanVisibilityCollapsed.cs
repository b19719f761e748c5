/*
 * Combines several bound values into one Visibility. When Operation is "all" (in any letter case),
 * every value must be true; any other Operation value needs at least one true value. A false
 * result collapses the element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using prirotra.DotNet;

namespace prirotra.Wpf.Converters
{
    public class MultipleBooleanVisibilityCollapsed : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var chain = values.CastSelect<bool>();

            // If the chain is empty, All yields true (Visible) and Any yields false (Collapsed).
            var result = Operation.Equals("all", StringComparison.InvariantCultureIgnoreCase)
                ? chain.All(b => b)
                : chain.Any(b => b);

            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public string Operation { get; set; } = "any";
    }
}
