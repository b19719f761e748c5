/*
 * Holds the shipping agent code and the shipping agent service code from an order header.
 */
using Ralvirix.Environment.Models;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
    public class OrderInNavision_HeaderGeneral
    {
        #region Nodes

        public string? Shipping_Agent_Code { get; set; }
        public string? Shipping_Agent_Service_Code { get; set; }

        #endregion
    }

}
