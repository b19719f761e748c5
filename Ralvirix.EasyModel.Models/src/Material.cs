using System.Runtime.Serialization;
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Print material. Catalogue materials have KnownId 0..3 (0..2 index the spacing tables, 3 is
	/// the red one); custom materials (KnownId -1) carry their own spacing values.
	/// </summary>
	[DataContract]
	public class Material : ModelBase, INamed, IProposesPersistentAdress
	{
		[DataMember(Name = "name")]
		public string Name { get; set; } = "";
		[DataMember(Name = "short-name")]
		public string ShortName { get; set; } = "";
		[DataMember(Name = "address")]
		public string ProposedPersistentAdress { get; set; }
		[DataMember(Name = "known-id")]
		public int KnownId { get; set; } = -1;
		[DataMember(Name = "spacing-upper")]
		public double SpacingUpper { get; set; }
		[DataMember(Name = "spacing-side")]
		public double SpacingSide { get; set; }
		[DataMember(Name = "is-supporting-eyelet")]
		public bool IsSupportingEyelet { get; set; } = true;

		public override string ToString() => Name;
	}
}
