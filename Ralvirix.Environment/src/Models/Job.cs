/*
 * Models billable jobs with a name, summary and price, groups of jobs summed into one line, and
 * shipping jobs with a service code and delivery-time text. The XmlElement attributes give Name,
 * Summary and ServiceCode the element names that XmlSerializer reads and writes.
 */
using System.Windows;
using prirotra.DotNet;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Ralvirix.Environment.Models
{
    public interface IJob
    {
        public string Name { get; }
        public string Summary { get; }
        public decimal Price { get; }
    }

    public interface IManufacturable
    {
        public Job JobPrint { get; }
    }

    public class Job : ModelBase, INamed, IJob
    {
        [XmlElement(ElementName = "Shipping_Agent_Code")]
        public string Name
        {
            get => _Name;
            set => SetProperty(ref _Name, value);
        }

        [XmlElement(ElementName = "Shipment_Name")]
        public string Summary
        {
            get => _Summary;
            set => SetProperty(ref _Summary, value);
        }

        public decimal Price
        {
            get => _Price;
            set => SetProperty(ref _Price, value);
        }

        private string _Name = "";
        /// <summary>
        /// A new job has an empty name, a fixed default summary and a price of zero.
        /// </summary>
        private string _Summary = "Dienstleistung";
        private decimal _Price = 0;

        public Job()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public interface IJobGroup: IJob
    {
        public int Count { get; }
    }

    public class JobGroup : Job, IJobGroup
    {
        public int Count { get; }

        /// <summary>
        /// The sequence must not be empty, because First throws on an empty one, and it is
        /// enumerated three times. For two jobs priced 10.00 and 5.50, the group gets Price 15.50,
        /// Count 2 and the first job's summary.
        /// </summary>
        public JobGroup(string name, IEnumerable<Job> jobs)
        {
            Name = name;
            var prototype = jobs.First();
            Summary = prototype.Summary;
            Price = jobs.Sum(t => t.Price);
            Count = jobs.Count();
        }
    }

    public class ShippingJob : Job
    {
        [XmlElement(ElementName = "Shipping_Agent_Service_Code")]
        public string ServiceCode
        {
            get => _ServiceCode;
            set => SetProperty(ref _ServiceCode, value);
        }

        public string ExpectedDurationText
        {
            get
            {
                // The check is case-sensitive. A name containing "GO" gives the one-day text, and
                // anything else gives the one-to-three-day text.
                if(Name.Contains("GO", System.StringComparison.InvariantCulture))
                {
                    return "innerhalb eines Tages";
                }

                return "in 1-3 Tagen";
            }
        }

        private string _ServiceCode = "";

        /// <summary>
        /// Shows the summary, unlike Job, which shows the name.
        /// </summary>
        public override string ToString()
        {
            return Summary;
        }
    }
}
