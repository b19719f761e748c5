/*
 * Holds a user's login state as a data-contract model: whether the user is authenticated or
 * offline only, plus a customer number and an invoice number. Both numbers are cut and cleaned on
 * every set. A deserialization hook turns missing numbers into empty strings, and OnValidateOnce
 * reports errors that depend on IsAuthenticated.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;
using prirotra.DotNet;
using System.Xml.Serialization;

namespace Ralvirix.Models
{
    [DataContract]
    public class Authentication : ModelValidatableBase
    {
        #region Constructors

        public Authentication() { }

        #endregion

        #region Properties

        public bool IsAuthenticated
        {
            get => _IsAuthenticated;
            // IsAuthenticated has no DataMember on it or its field, so it is not serialized.
            set { SetProperty(ref _IsAuthenticated, value, IsAuthenticatedChanged); }
        }
        private bool _IsAuthenticated;

        public bool IsOfflineOnly
        {
            get => _IsOfflineOnly;
            set { SetProperty(ref _IsOfflineOnly, value); }
        }
        [DataMember(Name = "is-offline-only")]
        private bool _IsOfflineOnly;

        [DataMember(Name = "customer-number")]
        public string CustomerNumber
        {
            get => _CustomerNumber;
            // The value is cut before it is cleaned and trimmed, so the stored result can be
            // shorter than seven characters: "  1234567" is cut to "  12345" and stored as
            // "12345".
            set { SetProperty(ref _CustomerNumber, value.Take(7).RemoveInvisible().RemoveXmlCharacters().BuildString().Trim()); }
        }
        private string _CustomerNumber = "";

        [DataMember(Name = "invoice-number")]
        public string InvoiceNumber
        {
            get => _InvoiceNumber;
            set { SetProperty(ref _InvoiceNumber, value.Take(128).RemoveInvisible().RemoveXmlCharacters().BuildString().Trim()); }
        }
        private string _InvoiceNumber = "";

        #endregion

        #region Event Handlers

        private void IsAuthenticatedChanged(bool from, bool to)
        {
            // A false new value clears IsOfflineOnly, and a true one leaves it unchanged.
            if (to == false)
                IsOfflineOnly = false;
        }

        [OnDeserialized]
        protected void Authentication_OnDeserialized(StreamingContext p)
        {
            // DataContractSerializer runs no constructors or field initializers, so a member
            // missing from the input leaves its field null.
            if (_CustomerNumber == null)
                _CustomerNumber = "";

            if (_InvoiceNumber == null)
                _InvoiceNumber = "";
        }

        #endregion

        #region Protected Methods

        protected override void OnValidateOnce()
        {
            SetPropertyError(nameof(CustomerNumber), BooleanValidation(IsAuthenticated && !String.IsNullOrEmpty(CustomerNumber)));
            SetPropertyError(nameof(InvoiceNumber), BooleanValidation(IsAuthenticated));
        }

        #endregion
    }
}
