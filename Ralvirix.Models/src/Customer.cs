/*
 * Customer record whose printing center, name and number are serialized through their fields.
 * ShippingAddresses and Contact have no DataMember and stay out of the contract. PrintingCenter
 * drives two derived values: whether order minimums are allowed and which parameter set id is
 * preferred.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using prirotra.DotNet;

namespace Ralvirix.Models
{
    [DataContract]
    public class Customer : ModelBase, INamed
    {
        #region Properties

        public ShippingAddress[]? ShippingAddresses
        {
            get => _ShippingAddresses;
            set { SetProperty(ref _ShippingAddresses, value); }
        }
        private ShippingAddress[]? _ShippingAddresses;
        
        public ContactInNavision? Contact { get; set; }

        public bool AreOrderMinimumAllowed => PrintingCenter == "0";

        public string? PreferredParameterSetId
        {
            get
            {
                // "0" maps to "ralvirix", the same code that allows order minimums, and "1" maps
                // to "ralvirix-au". Null or any other code gives null.
                switch (PrintingCenter)
                {
                    case "0": return "ralvirix";
                    case "1": return "ralvirix-au";
                    default: return null;
                }
            }
        }

        public string? PrintingCenter
        {
            get => _PrintingCenter;
            set { SetProperty(ref _PrintingCenter, value); }
        }
        [DataMember(Name = "printing-center")]
        private string? _PrintingCenter;

        public string Name
        {
            get => _Name;
            set { SetProperty(ref _Name, value); }
        }
        [DataMember(Name = "name")]
        private string _Name = "";

        #endregion

        /// <summary>
        /// Only Name is returned, so Number does not appear in the text.
        /// </summary>
        public override string ToString() => Name;

		public string Number
		{
			get => _Number;
			set { SetProperty(ref _Number, value); }
		}
		[DataMember(Name = "number")]
		private string _Number = "";
    }
}
