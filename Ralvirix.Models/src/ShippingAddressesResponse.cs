/*
 * XML mapping of a ship-to address lookup response: a wrapper element that holds Ship_to_Address
 * items, each read into a ShippingAddress.
 */
using System.Xml.Serialization;

namespace Ralvirix.Models
{
    [XmlRoot(ElementName = "GetShipToAddressesResponse", Namespace = "http://tempuri.org/OutboundCustShipToAddressIISWebService/")]
    public class ShippingAddressesResponse
    {
        [XmlArray("outboundShiptoAddress"), XmlArrayItem(ElementName = "Ship_to_Address", Namespace = "urn:microsoft-dynamics-nav/xmlports/x50009", Type = typeof(ShippingAddress))]
        public ShippingAddress[]? ShippingAddresses { get; set; }

    }
    public class ShippingAddress
    {
        [XmlElement]
        public string? Code { get; set; }
        [XmlElement]
        public string? Name { get; set; }
        [XmlElement]
        public string? Street { get; set; }
        [XmlElement]
        public string? City { get; set; }
        [XmlElement]
        public string? Post_Code { get; set; }
        [XmlElement]
        public int DefaultShippingAddress { get; set; }

        /// <summary>
        /// Only the exact value 1 counts as default. The values 0 and 2 do not, and neither does a
        /// missing element, which leaves 0.
        /// </summary>
        public bool IsDefaultShippingAddress => DefaultShippingAddress == 1;
    }
}
