using System.IO;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// The user's settings kept between runs (prefs.shp): data folder, login behaviour and the
	/// values last chosen, which new orders take over.
	/// </summary>
	[DataContract]
	public class Preferences
	{
		[DataMember(Name = "all-customers-data-folder")]
		public string AllCustomersDataFolder { get; set; } = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), prirotra.DotNet.Abbreviations.ApplicationInfo.ProductName, "Customers");

		/// <summary>
		/// Id of the licence these preferences were last used with.
		/// </summary>
		[DataMember(Name = "set-for-license-id")]
		public string SetForLicenseId { get; set; }

		[DataMember(Name = "do-last-login-action")]
		public bool DoLastLoginAction { get; set; }

		/// <summary>
		/// Socket height per jaw bone (0 maxilla, 1 mandible).
		/// </summary>
		[DataMember(Name = "last-socket-heights")]
		public double[] LastSocketHeights { get; set; } = { 10, 10 };

		[DataMember(Name = "last-ortho-socket-heights")]
		public double[] LastOrthoSocketHeights { get; set; } = { 10, 10 };

		[DataMember(Name = "last-design-output-geometries-assembled")]
		public bool LastDesignOutputGeometriesAssembled { get; set; } = true;
	}
}
