/*
 * Holds the en-US culture, looked up once and shared through a static field.
 */
using System.Globalization;

namespace prirotra.DotNet
{
	public static class Cultures
	{
		public static readonly CultureInfo ENGLISH = CultureInfo.GetCultureInfo("en-US");
	}
}
