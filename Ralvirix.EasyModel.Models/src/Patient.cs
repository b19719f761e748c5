using System.Runtime.Serialization;
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// A person named on an order: the patient, and also the doctor and the technician.
	/// </summary>
	[DataContract]
	public class Patient : ModelValidatableBase
	{
		private string _FullName = "";
		[DataMember(Name = "full-name")]
		public string FullName
		{
			get => _FullName;
			set => SetProperty(ref _FullName, value);
		}
	}
}
