/*
 * Shows an element when its bound value is non-null and hides it (Hidden, which keeps its layout
 * space) when null. Invert swaps the two results, and ConvertBack always throws, so bindings must
 * be one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ralvirix.UiShared.Converters
{
	public class NullToVisibilityConverter : IValueConverter
	{
		public bool Invert { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var tTrue = Invert ? Visibility.Hidden : Visibility.Visible;
			var tFalse = Invert ? Visibility.Visible : Visibility.Hidden;
			return value == null ? tFalse : tTrue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
