namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Licence ids for WupiCached.CheckLicense (as Ralvirix.Environment.Licenses).
	/// </summary>
	public static class LicenseType
	{
		public const int DentalCockpit = Ralvirix.Environment.Licenses.ONE_CLICK_ID;
	}
}
