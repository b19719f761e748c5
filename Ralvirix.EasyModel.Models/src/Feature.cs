namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Feature ids for WupiCached.CheckLicense (as Ralvirix.Environment.Licenses).
	/// </summary>
	public static class Feature
	{
		public const int PrisaAxio = Ralvirix.Environment.Licenses.AXIOPRISA_ID;
	}
}
