/*
 * Binding converters: a boolean negation that works in both directions, a boolean-to-visibility
 * mapping that collapses false, and a list of converters applied one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace prirotra.Wpf.Converters
{
    public class BooleanInvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }

    public class BooleanVisibilityCollapsed : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            return ((Visibility)value) == Visibility.Visible;
        }
    }

    public class Chain : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each converter gets the previous one's result with the same target type, parameter
            // and culture. BooleanInvert followed by BooleanVisibilityCollapsed turns true into
            // Collapsed. An empty chain returns the value unchanged.
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because converting back always throws, only one-way bindings can use a chain.
            throw new NotSupportedException();
        }
    }
}
