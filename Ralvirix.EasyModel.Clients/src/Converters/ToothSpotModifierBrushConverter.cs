/*
 * Maps a tooth-spot modifier to a brush from the client's resource dictionary by its runtime type,
 * so the type checks decide the colour; ConvertBack leaves the bound source unchanged.
 */
using prirotra.DotNet;

using Ralvirix.EasyModel.Models;

using System;
using System.Windows;
using System.Windows.Data;

namespace Ralvirix.EasyModel.Clients.Converters
{
	public class ToothSpotModifierBrushConverter : IValueConverter
	{
		public ToothSpotModifierBrushConverter()
		{
			// The field initializer runs before the constructor body, so mDict already exists when
			// Source is set and the dictionary loads.
			mDict.Source = new Uri(@"pack://application:,,,/Ralvirix.EasyModel.Clients;component/Assets/Resources.xaml", UriKind.Absolute);
		}

		protected ResourceDictionary mDict = new ResourceDictionary();

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Stump)
				return mDict["ModifierStumpBrush"];
			else if (value is Neighbouring)
				return mDict["ModifierNeighbouringBrush"];
			else if (value is Implant)
				return mDict["ModifierImplantBrush"];
			else
				return mDict["ModifierNoBrush"]; //Treatment default
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
