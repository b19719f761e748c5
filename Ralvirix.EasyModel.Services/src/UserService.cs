/*
 * Holds the user session. It loads the authentication and preferences from the user data folder at
 * construction and logs in either online, checking the customer and invoice numbers against the
 * customer web service, or offline without a server. After a successful login the customer's
 * snapshot is restored from the per-customer folder. Logout, which also runs on shutdown, writes
 * the snapshot and both files back and publishes ObliterateConfidentialData, which clears
 * CustomerInfo here. The customer folder depends on AuthenticationInfo.CustomerNumber, so
 * credentials must be copied in before any restore and still be present when the snapshot is
 * written.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using prirotra.DotNet;
using Prism.Events;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Services;
using Ralvirix.Environment.WpfExtensions;
using Ralvirix.Models;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Services
{
    public class UserService : ModelBase, IUserService
    {
        private Customer _CustomerInfo;

        /// <summary>
        /// Returns text to accept only for an online session whose customer has printing center
        /// "1"; a missing customer, a null printing center, offline mode or any other center (such
        /// as the "0" default set during login) yields null, which makes StartLogin skip the
        /// consent prompt.
        /// </summary>
        public string DataTransferAcceptanceText => CustomerInfo?.PrintingCenter switch
                                                    {
                                                        null                                              => null,
                                                        string _ when AuthenticationInfo.IsOfflineOnly == true => null,
                                                        "1"                                               => Strings.UserService_DataTransferAcceptanceText_Au,
                                                        _                                                 => null
                                                    };

        public Customer CustomerInfo
        {
            get => _CustomerInfo;
            // The snapshot key is also passed as the property name, so change notification and
            // snapshot storage share one key.
            protected set => SetProperty(ref _CustomerInfo, value, SNAPSHOT_KEY_CUSTOMER);
        }

        /// <summary>
        /// For example, an AllCustomersDataFolder of D:\Data and customer number 12345 give
        /// D:\Data\12345; an offline login with no number uses the "default" segment.
        /// </summary>
        public string CustomerDataFolder => Path.Combine(Preferences.AllCustomersDataFolder, AuthenticationInfo.CustomerNumber);

        public Authentication AuthenticationInfo { get; } = null;

        public Preferences Preferences { get; protected set; } = null;
        public static string UserDataFolder => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Abbreviations.ApplicationInfo.ProductName);

        [Obsolete]
        public const string SAVE_PATH = "saved";

        protected static string AUTHENTICATION_INFO_FILENAME = "la.shp";
        public static string PREFERENCES_FILENAME = "prefs.shp";
        public static string EULA_AGREED_FILENAME = "eula-agreed.txt";
        public static string DATA_TRANSFER_AGREED_FILENAME = "transfer-au-agreed.txt";
        /// <summary>
        /// The {CustomerNumber} token is replaced per check, so a valid response must contain the
        /// exact Customer_No element for the requested number.
        /// </summary>
        protected static readonly string EXPECTED_RESPONSE_PREFAB = "<Customer_No>{CustomerNumber}</Customer_No>";

        protected IEventAggregator _EventAggregator;
        protected IRalvirixWebService _RalvirixWebService;
        protected const string SNAPSHOT_KEY_CUSTOMER   = nameof(CustomerInfo);
        protected const string SNAPSHOT_KEY_ACCEPTED_DATA_TRANSFER = "AcceptedDataTransfer00";
        protected ISerializationService _SerializationService;

        /// <summary>
        /// Fills the customer number into the request template and posts it to the ship-to address
        /// service on the customer server, passing the GetShipToAddressesResponse element tags as
        /// the result delimiters. It cannot be cancelled, and any failure propagates to
        /// TryGetCustomerDataAsync, which then fails the whole login.
        /// </summary>
        private async Task<ShippingAddress[]> GetShippingAddresses(string customerNumber)
        {
            var tString = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Request_GetShippingAddresses.xml"));

            OutboxService.ReplaceToken(ref tString, "{CustomerNumber}", customerNumber);

            var result = await _RalvirixWebService.PerformCommonSoapRequestAsync<ShippingAddressesResponse>(
                Environment.Properties.Settings.ServerAddress(Environment.Properties.Settings.Default.CustomerServer, Ralvirix.Environment.Data.UserGroup.OrderSystemPart + "/OutboundCustShipToAddressIISWebService.svc").AbsoluteUri,
                tString,
                "<GetShipToAddressesResponse xmlns=\"http://tempuri.org/OutboundCustShipToAddressIISWebService/\">",
                "</GetShipToAddressesResponse>",
                CancellationToken.None,
                nameof(GetShippingAddresses));

            return result.ShippingAddresses;
        }

        /// <summary>
        /// Stores the current customer under the shared key so the restore below finds it again.
        /// </summary>
        private void OnCreateSnapshot(SnapshotBundle obj)
        {
            obj.Add(SNAPSHOT_KEY_CUSTOMER, CustomerInfo);
        }

        /// <summary>
        /// Online sessions keep the CustomerInfo fetched during login; only offline or absent
        /// credentials take the customer from the snapshot. A failing read is traced and falls
        /// through to the default customer.
        /// </summary>
        private void OnRestoreFromSnapshot(SnapshotBundle obj)
        {
            try
            {
                if (AuthenticationInfo?.IsOfflineOnly != false) // (always) restore if credentials are defaulted or loaded for offline operation
                {
                    CustomerInfo = obj?.Get<Customer>(SNAPSHOT_KEY_CUSTOMER);
                }
            }
            catch (Exception e)
            {
                e.TraceErrorException();
            }
            // Guarantees a non-null customer after every restore, named "offline" and carrying the
            // current customer number.
            if (CustomerInfo is null) // (always) default customer if no data has been restored yet
            {
                var tNo = AuthenticationInfo?.CustomerNumber;
                CustomerInfo = new Customer { Name = "offline", Number = tNo, };
            }
        }

        /// <summary>
        /// Copies every file, with its relative path kept, into the target folder, then switches
        /// the preference and deletes the source tree. A target inside or equal to the source is
        /// rejected, because copying would then walk into its own output and the final delete would
        /// remove the copies.
        /// </summary>
        public void MoveAllCustomersData(string to)
        {
            var from = Preferences.AllCustomersDataFolder;

            if (to.IsInsideOrSame(from)) throw new ArgumentOutOfRangeException(nameof(to), "The target folder is inside the source folder!");

            Directory.CreateDirectory(to);

            foreach (var path in Directory.EnumerateFiles(from, "*", new EnumerationOptions { RecurseSubdirectories = true, }))
            {
                var rel = Path.GetRelativePath(from, path);
                var toPath = Path.Combine(to, rel);

                Directory.CreateDirectory(Path.GetDirectoryName(toPath));
                // File.Copy without overwrite throws if the target file exists; the exception
                // leaves the preference unchanged and the source folder in place.
                File.Copy(path, toPath);
            }

            // The preference is switched only after all copies succeeded and before the source is
            // deleted.
            Preferences.AllCustomersDataFolder = to;
            Directory.Delete(from, true);
        }

        /// <summary>
        /// A null response counts as invalid instead of throwing.
        /// </summary>
        protected bool ResponseIsValid(string pResponse, string pExpectedCustomerNumber)
        {
            if (pResponse is null) return false;
            return pResponse.Contains(EXPECTED_RESPONSE_PREFAB.Replace("{CustomerNumber}", pExpectedCustomerNumber));
        }

        /// <summary>
        /// Takes at most the first 64 characters of the Name element, after a placeholder is
        /// substituted when the element is missing, strips invisible characters and replaces
        /// characters not allowed in file names with '-'.
        /// </summary>
        protected string ReadCustomerNameFromResponse(string pResponse)
        {
            var name = pResponse.SubstringBetweenTokens("<Name>", "</Name>");
            return name.ReplaceNull("unbekannter Kundenname")
                       .Take(64)
                       .RemoveInvisible()
                       .ReplaceForFilesystem('-')
                       .BuildString()
                       .Trim();
        }

        /// <summary>
        /// Copies the authentication, preferences and EULA files from the relative "saved" folder,
        /// which resolves against the current working directory, into the user data folder. Each
        /// file is copied in its own try, so one missing or already existing file does not stop the
        /// others, and every failure is reported through DealMessageError.
        /// </summary>
        public static void MigratePreviousSaveDataToCurrent()
        {
            try
            {
                var from = SAVE_PATH;
                var to = UserDataFolder;

                Directory.CreateDirectory(to);

                foreach (var file in new[] { AUTHENTICATION_INFO_FILENAME, PREFERENCES_FILENAME, EULA_AGREED_FILENAME, })
                    try
                    {
                        File.Copy(
                            Path.Combine(from, file),
                            Path.Combine(to, file));
                    }
                    catch (Exception e)
                    {
                        e.DealMessageError();
                    }
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }
        }

        /// <summary>
        /// Returns the customer on success and null on any failure, after reporting the error.
        /// LoginAsync relies on that null to mark the login as failed.
        /// </summary>
        public async Task<Customer> TryGetCustomerDataAsync(string pCustomerNumber, string pInvoiceNumber)
        {
            try
            {
                var tRequestString = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Request_CheckCustomer.xml"));

                tRequestString = tRequestString.Replace("{CustomerNumber}", pCustomerNumber);
                tRequestString = tRequestString.Replace("{InvoiceNumber}", pInvoiceNumber);

                var systemPart = Ralvirix.Environment.Data.UserGroup.OrderSystemPart;

                Trace.TraceInformation("creating customer check request");

                var request = _RalvirixWebService.CreateRequest(
                    Environment.Properties.Settings.ServerAddress(Environment.Properties.Settings.Default.CustomerServer, systemPart + "/InboundCheckCustDDLIISWebService.svc").AbsoluteUri, tRequestString);

                var response = await _RalvirixWebService.GetResponseAsync(request);

                // Any failure here or later, including the shipping address request, ends in the
                // outer catch and yields null.
                ErrorHandling.Require(ResponseIsValid(response, pCustomerNumber), "response is valid");

                ContactInNavision contact = null;

                // The contact is optional: a missing or malformed element is only traced and the
                // customer is built with a null contact.
                try
                {
                    var contactString = response.SubstringBetweenTokens(
                        "<inboundVerifyCustInvCombi>",
                        "</inboundVerifyCustInvCombi>");

                    contact = contactString.DeserializeXml<ContactInNavision>();
                }
                catch (Exception e)
                {
                    e.TraceErrorException();
                }

                var printingCenter = response.SubstringBetweenTokens("<DZ_No>", "</DZ_No>");

                // A missing printing center becomes "0", which DataTransferAcceptanceText maps to
                // no consent text.
                if (string.IsNullOrWhiteSpace(printingCenter)) printingCenter = "0";

                var shippingAdresses = await GetShippingAddresses(pCustomerNumber);
                return new Customer
                       {
                           Name             = ReadCustomerNameFromResponse(response),
                           Number           = pCustomerNumber,
                           PrintingCenter   = printingCenter,
                           Contact          = contact,
                           ShippingAddresses= shippingAdresses,
                       };
            }
            catch (Exception e)
            {
                e.DealMessageError();
            }

            return null;
        }

        /// <summary>
        /// Subscribes to session events and loads both files from the user data folder, falling
        /// back to empty instances when FileToObject yields null, so AuthenticationInfo and
        /// Preferences are non-null after construction.
        /// </summary>
        public UserService(IEventAggregator eventAggregator, ISerializationService serializationService, IRalvirixWebService ralvirixWebService, ILicenseService licenseService)
        {
            _EventAggregator = eventAggregator;
            _RalvirixWebService = ralvirixWebService;
            _SerializationService = serializationService;
            _EventAggregator.GetEvent<ObliterateConfidentialData>().Subscribe(OnObliterateConfidentialData);
            _EventAggregator.GetEvent<Shutdown>().Subscribe(OnShutdown);
            _EventAggregator.GetEvent<CreateSnapshotEvent>().Subscribe(OnCreateSnapshot);
            _EventAggregator.GetEvent<RestoreFromSnapshotEvent>().Subscribe(OnRestoreFromSnapshot);

            var tPath = UserDataFolder;
            // These loads go through the static SerializationService, not the injected instance
            // used for snapshots.
            AuthenticationInfo = SerializationService.FileToObject<Authentication>(tPath, AUTHENTICATION_INFO_FILENAME);
            if(AuthenticationInfo is null) AuthenticationInfo = new Authentication { };
            Preferences = SerializationService.FileToObject<Preferences>(tPath, PREFERENCES_FILENAME);
            if(Preferences is null) Preferences = new Preferences { };
            // Tags the preferences with the active license, or null when no license is active.
            Preferences.SetForLicenseId = licenseService.Active?.Id;
        }

        private void OnShutdown()
        {
            // Logging out on shutdown persists the snapshot and both files.
            Logout();
        }

        private void OnObliterateConfidentialData()
        {
            CustomerInfo = null;
        }

        /// <summary>
        /// Authenticates without any server check. An existing session is logged out first so its
        /// snapshot is saved under the previous customer number.
        /// </summary>
        public void SkipLogin(Authentication authentication)
        {
            if (AuthenticationInfo.IsAuthenticated)
            {
                Logout();
            }

            AuthenticationInfo.IsOfflineOnly = true;

            // Without a number CustomerDataFolder would have no customer segment, so offline
            // sessions without one share the "default" folder.
            if (string.IsNullOrEmpty(authentication.CustomerNumber))
            {
                /* May fail later. See also OnObliterateConfidentialData();*/
                authentication.CustomerNumber = "default";
            }

            AuthenticationInfo.IsAuthenticated = true;

            PostLogin(authentication);
        }

        /// <summary>
        /// Fetches the customer from the server and authenticates only if that returned a customer;
        /// on failure CustomerInfo becomes null and PostLogin does nothing.
        /// </summary>
        public async Task LoginAsync(Authentication authentication)
        {
            if (AuthenticationInfo.IsAuthenticated)
            {
                Logout();
            }

            // Cleared before the request so the restore and the consent text treat this as an
            // online session.
            AuthenticationInfo.IsOfflineOnly = false;

            CustomerInfo = await TryGetCustomerDataAsync(authentication.CustomerNumber, authentication.InvoiceNumber);

            AuthenticationInfo.IsAuthenticated = CustomerInfo != null;

            PostLogin(authentication);
        }

        /// <summary>
        /// Credentials are copied before RestoreFromSnapshot because CustomerDataFolder is built
        /// from AuthenticationInfo.CustomerNumber.
        /// </summary>
        protected void PostLogin(Authentication authentication)
        {
            if (AuthenticationInfo.IsAuthenticated)
            {
                AuthenticationInfo.CustomerNumber = authentication.CustomerNumber;
                AuthenticationInfo.InvoiceNumber = authentication.InvoiceNumber;
                _SerializationService.RestoreFromSnapshot(CustomerDataFolder);
                Catalogue.SetOnlineAvailability(!AuthenticationInfo.IsOfflineOnly);
            }
        }

        /// <summary>
        /// Does nothing without a session. The snapshot is written while the credentials still
        /// point at the customer folder, and before ObliterateConfidentialData sets CustomerInfo to
        /// null here; reversing these steps would lose the customer data.
        /// </summary>
        public void Logout()
        {
            if (!AuthenticationInfo.IsAuthenticated)
            {
                return;
            }

            _SerializationService.CreateSnapshot(CustomerDataFolder);

            var dataFolder = UserDataFolder;

            _SerializationService.ObjectToFile(AuthenticationInfo, dataFolder, AUTHENTICATION_INFO_FILENAME);
            _SerializationService.ObjectToFile(Preferences, dataFolder, PREFERENCES_FILENAME);

            _EventAggregator.GetEvent<ObliterateConfidentialData>().Publish();
            AuthenticationInfo.IsAuthenticated = false;
        }
    }
}
