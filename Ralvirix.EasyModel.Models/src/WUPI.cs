namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Service ids of the licence system for WupiCached.CheckLicense (as Ralvirix.Environment.Licenses).
	/// </summary>
	public static class WUPI
	{
		public static class ServiceType
		{
			public const int xSNAP = Ralvirix.Environment.Licenses.XSNAP_ID;
		}
	}
}
