/*
 * XML mapping of a contact's default shipping agent and service codes, plus its list of shipping
 * agent services, each read as a ShippingJob.
 */
using Ralvirix.Environment.Models;
using System.Xml;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
    [XmlRoot("Contact", Namespace = "urn:microsoft-dynamics-nav/xmlports/x50016")]
    public class ContactInNavision
    {
		[XmlElement]
        public string? Default_Shipping_Agent_Code { get; set; }
        [XmlElement]
        public string? Default_Shipping_Agent_Service_Code { get; set; }
        [XmlArray, XmlArrayItem(ElementName = "Shipping_Agent_Service", Type = typeof(ShippingJob))]
        public ShippingJob[]? Shipping_Agent_Services { get; set; }
    }
}
