/*
 * Converts a boolean binding value to Visible or Hidden, and Visibility back to a boolean. Failed
 * casts are reported through DealMessageError and fall back to Visible or false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using prirotra.DotNet;
using Ralvirix.UiShared.Converters;

namespace Ralvirix.UiShared.Converters
{
	public class BooleanVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return (bool) value ? Visibility.Visible : Visibility.Hidden;
			}
			catch (Exception e)
			{
				e.DealMessageError();
			}

			// Reached only when the cast throws, for example on a null or non-bool value, so the
			// element stays shown.
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				return (Visibility) value == Visibility.Visible;
			}
			catch (Exception e)
			{
				e.DealMessageError();
			}

			return false;
		}
	}
}
