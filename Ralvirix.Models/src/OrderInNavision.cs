/*
 * XML mapping of a calculated sales order: its lines and amounts sit in the x5371214 namespace
 * under a root with no namespace.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
	[XmlRoot("inboundCalcSalesOrder", Namespace = "")]
	public class OrderInNavision
	{
		/// <summary>
		/// Total_Amount minus ItemAmount, for example 120 - 100 = 20. The property is read-only, so
		/// XmlSerializer neither reads nor writes it.
		/// </summary>
		public decimal ModifierAmount => Total_Amount - ItemAmount;

		#region Nodes

		[XmlArray(Namespace = "urn:microsoft-dynamics-nav/xmlports/x5371214"), XmlArrayItem(ElementName = "Sales_Line", Type = typeof(JobGroupInNavision))]
		public JobGroupInNavision[]? Sales_Lines { get; set; }


		[XmlElement(Namespace = "urn:microsoft-dynamics-nav/xmlports/x5371214")]
		public decimal ItemAmount { get; set; }

		[XmlElement(Namespace = "urn:microsoft-dynamics-nav/xmlports/x5371214")]
		public decimal Total_Amount { get; set; }

		[XmlElement(Namespace = "urn:microsoft-dynamics-nav/xmlports/x5371214")]
		public decimal VAT_Amount { get; set; }

		[XmlElement(Namespace = "urn:microsoft-dynamics-nav/xmlports/x5371214")]
		public decimal Amount_Incl_VAT { get; set; }

		#endregion
	}
}
