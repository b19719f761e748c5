/*
 * Picks the image for an order's state from a vector resource dictionary that each converter
 * instance loads once. It takes two booleans from a multi-binding. The sent flag wins over the
 * design-ready flag, and any other case, including a failed check or cast, falls back to the
 * new-order image.
 */
using prirotra.DotNet;

using System;
using System.Windows;
using System.Windows.Data;

namespace Ralvirix.EasyModel.Clients.Converters
{
	public class OrderStateImageConverter : IMultiValueConverter
	{
		protected ResourceDictionary _ImageAccess;

		public OrderStateImageConverter()
		{
			//Init state converter dictionary
			_ImageAccess = new ResourceDictionary
			{
				Source = new Uri("/Ralvirix.UiShared;component/Assets/Vector/DrawingImages.xaml", UriKind.Relative)
			};
		}

		#region IMultiValueConverter implementation

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				ErrorHandling.Require(values?.Length == 2, "converter received 2 values");
				// Order matters here: if both flags are true, the sent image is returned.
				if ((bool)values[0]) //Order sent
				{
					return _ImageAccess["ImageOrderSent"]; //DrawingImages.xaml
				}
				else if ((bool)values[1]) //Design ready
				{
					return _ImageAccess["ImageOrderDesignReady"]; //DrawingImages.xaml
				}
			}
			catch (Exception e)
			{
				// The error is reported, then control falls through to the default new-order
				// image.
				ErrorHandling.DealMessageError(e);
			}
			//New order (Default)
			return _ImageAccess["ImageOrderNew"]; //DrawingImages.xaml
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}

		#endregion IMultiValueConverter implementation
	}
}
