using System;
using System.Globalization;

namespace prirotra.DotNet
{
	/// <summary>
	/// Sets the culture of the current thread until disposed, e.g. to read and write numbers with
	/// a dot whatever the user's settings.
	/// </summary>
	public sealed class CultureScope : IDisposable
	{
		private readonly CultureInfo _Previous = CultureInfo.CurrentCulture;

		public CultureScope(CultureInfo culture)
		{
			CultureInfo.CurrentCulture = culture;
		}

		public void Dispose() => CultureInfo.CurrentCulture = _Previous;
	}
}
