/*
 * XML mapping of one sales line in an order response. It exposes the No element as Name and builds
 * a summary from its two description elements.
 */
using Ralvirix.Environment.Models;
using System.Xml;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
    public class JobGroupInNavision : IJobGroup
    {
        public const int TYPE_ID_PRODUCT = 2;
        public const int TYPE_ID_ELSE = 1;

        #region Properties

        [XmlElement(ElementName = "No")]
        public string Name { get; set; }

        /// <summary>
        /// These are public fields because XmlSerializer maps only public members.
        /// </summary>
        [XmlElement(ElementName = "Description")]
        public string? _Desc;
        [XmlElement(ElementName = "Description_2")]
        public string? _Desc2;

        [XmlElement(ElementName = "Line_Amount")]
        public decimal Price { get; set; }

        [XmlElement(ElementName = "Quantity")]
        public int Count { get; set; }

        [XmlElement(ElementName = "Type")]
        public int TypeId { get; set; }

        public string? Summary
        {
            get
            {
                // Description_2 is returned unless it is null or whitespace. Otherwise Description
                // is returned, which may itself be null.
                if (!string.IsNullOrWhiteSpace(_Desc2))
                    return _Desc2;
                return _Desc;
            }
        }

        #endregion
    }
}
