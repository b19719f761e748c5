/*
 * Ship-to part of an order header. ValidName and ValidAddress each return the first field unless
 * it is null or whitespace, and otherwise fall back to the second field.
 */
using Ralvirix.Environment.Models;
using System;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
	public class OrderInNavision_HeaderShipToCustomer
	{
		#region Nodes

		[Obsolete("this seems to be empty in responses if not provided in request")]
		public string? Code { get; set; }

        public string Name { get; set; }
		public string Name_2 { get; set; }
		/// <summary>
		/// For example, Name " " with Name_2 "Lab" gives "Lab".
		/// </summary>
		public string? ValidName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Name))
					return Name;
				return Name_2;
			}
		}

        public string? Address { get; set; }
		public string? Address_2 { get; set; }
		public string? ValidAddress
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Address))
					return Address;
				return Address_2;
			}
		}

        public string Post_Code { get; set; }
        public string? City { get; set; }
		#endregion
	}

}
