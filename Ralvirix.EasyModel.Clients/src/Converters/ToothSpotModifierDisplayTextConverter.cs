/*
 * Builds the display text for a tooth-spot modifier: its name, plus a localized removable hint in
 * parentheses when the modifier derives from RemovableBase.
 */
using prirotra.DotNet;

using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models.Data;

using System;
using System.Windows;
using System.Windows.Data;

namespace Ralvirix.EasyModel.Clients.Converters
{
	class ToothSpotModifierDisplayTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// A value of another type throws here, and null throws at the Name access; both
				// are reported and the binding target is left unchanged.
				var mod = (ToothSpotModifierBase)value;

				if (mod is RemovableBase)
					return mod.Name + " (" + CatalogueTexts.ToothSpotModifier_RemovableHint + ")";

				else
					return mod.Name ?? ""; // Treated...
			}
			catch (Exception e)
			{
				ErrorHandling.DealMessageError(e);
			}
			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
