using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// <para>Identifies minimal fields for a manufacturer of dental implantates.
	/// </para>
	/// </summary>
	[DataContract]
	public class ImplantManufacturer : NamedBase
	{
		/// <summary>
		/// Read-only collection filled during deserialization. Systems are added to it rather than
		/// replaced.
		/// </summary>
		[DataMember(Name = "systems")]
		public ObservableCollection<ImplantSystem> ImplantSystems { get; } = new ObservableCollection<ImplantSystem>();
	}
}
