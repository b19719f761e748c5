using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Root of all orders: the ids given at registration, the creator, and the send state. Stored
	/// as the order's exchange.json, polymorphically (the type name is written with the data).
	/// </summary>
	[DataContract]
	public abstract class OrderBase : ModelValidatableBase
	{
		/// <summary>
		/// Letters and digits that cannot be mistaken for each other (no 0/O, 1/I/L).
		/// </summary>
		private const string RANDOM_ID_CHARACTERS = "ABCDEFGHJKMNPQRSTUVWXYZ23456789";

		public static string GenerateRandomId(int length)
		{
			return new string(Enumerable.Range(0, length).Select(t => RANDOM_ID_CHARACTERS[RandomExtensions.Instance.Next(RANDOM_ID_CHARACTERS.Length)]).ToArray());
		}

		private string _Name = "";
		public string Name
		{
			get => _Name;
			set => SetProperty(ref _Name, value);
		}

		private string _FixedRandomId = "";
		/// <summary>
		/// Short id in file names, on the id plate and in the search. Set through the property when
		/// loading, so the change hook also runs for loaded orders.
		/// </summary>
		[DataMember(Name = "fixed-random-id")]
		public string FixedRandomId
		{
			get => _FixedRandomId;
			set => SetProperty(ref _FixedRandomId, value, FixedRandomIdChanged);
		}

		protected virtual void FixedRandomIdChanged(string from, string to)
		{
			RaisePropertyChanged(nameof(FixedUniqueId));
			RaisePropertyChanged(nameof(ExchangeId));
			RaisePropertyChanged(nameof(ExchangeIdNoCreator));
		}

		[DataMember(Name = "creation-time")]
		public DateTime CreationTime { get; set; }

		/// <summary>
		/// Seconds since the id epoch (5 digits) and a collision counter (2 digits).
		/// </summary>
		[DataMember(Name = "day-unique-id")]
		public string DayUniqueId { get; set; } = "";

		/// <summary>
		/// "000" to "999", counted per customer.
		/// </summary>
		[DataMember(Name = "serial-number")]
		public string SerialNumber { get; set; } = "";

		/// <summary>
		/// Digits only, e.g. "2410150412342007" for 2024-10-15, day id "0412342" and serial "007";
		/// names the upload folder and the sales order.
		/// </summary>
		public string FixedUniqueIdOnlyNumbers => CreationTime.ToString("yyMMdd", CultureInfo.InvariantCulture) + DayUniqueId + SerialNumber;

		/// <summary>
		/// Folder name of the order and its key in the page table; all parts are fixed at
		/// registration, so it never changes afterwards.
		/// </summary>
		public string FixedUniqueId => $"{FixedUniqueIdOnlyNumbers}-{FixedRandomId}";

		private Customer _Creator;
		[DataMember(Name = "creator")]
		public Customer Creator
		{
			get => _Creator;
			set => SetProperty(ref _Creator, value, () => RaisePropertyChanged(nameof(ExchangeId)));
		}

		/// <summary>
		/// Not stored: set when the order changed since it was last written.
		/// </summary>
		public bool IsDirty { get; set; }

		private bool _IsSent;
		[DataMember(Name = "is-sent")]
		public bool IsSent
		{
			get => _IsSent;
			set => SetProperty(ref _IsSent, value);
		}

		private bool _IsBeingSent;
		public bool IsBeingSent
		{
			get => _IsBeingSent;
			set => SetProperty(ref _IsBeingSent, value);
		}

		public string ExchangeIdNoCreator => string.Join(" ", new[] { FixedUniqueId, ExchangeIdGet_AdditionalInformation() }.Where(t => !string.IsNullOrEmpty(t)));

		public string ExchangeId => string.IsNullOrEmpty(Creator?.Number) ? ExchangeIdNoCreator : $"{Creator.Number}-{ExchangeIdNoCreator}";

		/// <summary>
		/// Appended to the exchange id, e.g. the patient name.
		/// </summary>
		protected virtual string ExchangeIdGet_AdditionalInformation()
		{
			return null;
		}
	}
}
