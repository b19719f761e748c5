/*
 * Runs the interactive parts of the user session on top of IUserService. Placing an order is
 * refused offline, routed to validation feedback when the order reports an error, and otherwise
 * opens the order dialog. Starting login either resumes an offline session silently or shows the
 * modal login dialog. Afterwards it publishes UnauthorizedAccess when no session exists, and for
 * customers that need data transfer consent it asks once for that consent and records it in a
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;
using prirotra.DotNet;
using Prism.Events;
using Prism.Services.Dialogs;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment;
using Ralvirix.Environment.Events;
using Ralvirix.Environment.Services;
using Ralvirix.Models;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Services {
    public class UserUiService : IUserUiService
    {
        private IDialogService      _DialogService;
        private IUserService        _UserService;
        private readonly ILicenseService _LicenseService;
        private readonly IPushyInteractionsService _PushyInteractionsService;

        /// <summary>
        /// Resolved once in the constructor and published whenever login or consent leaves the user
        /// without access.
        /// </summary>
        private UnauthorizedAccess _UnauthorizedAccessEvent;

        public UserUiService(IDialogService dialogService, IUserService userService, IEventAggregator eventAggregator, ILicenseService licenseService, IPushyInteractionsService pushyInteractionsService)
        {
            _DialogService         = dialogService;
            _UserService           = userService;
            _LicenseService        = licenseService;
            _PushyInteractionsService = pushyInteractionsService;

            _UnauthorizedAccessEvent = eventAggregator.GetEvent<UnauthorizedAccess>();
        }

        /// <summary>
        /// Offline sessions only get a failure popup. Online orders are validated first: a
        /// non-empty Error leads to ValidationFeedback, which may show nothing if no known flag
        /// matched. Only a valid order opens the non-modal order dialog, whose result is ignored.
        /// </summary>
        public void OrderOrder(OrderMinimum order, IEnumerable<TargetFile> targetFiles)
        {
            bool openedStartView = false;

            if (_UserService.AuthenticationInfo.IsOfflineOnly == true)
            {
                _PushyInteractionsService.RunInteraction(new Info
                {
                    Headline = Strings.OrderSent_FailHeader,
                    Description = Strings.OrderSent_FailOfflineDescription,
                });
            }
            else
            {
                order.StartValidation();

                if (!string.IsNullOrEmpty(order.Error))
                {
                    Operations.ValidationFeedback.ShowValidationError(_PushyInteractionsService, order);
                }
                else
                {
                    var tParameters = new DialogParameters
                    {
                        { "order", order },
                    };
                    // When target files are given, the dialog is told to work in design mode on
                    // exactly those files.
                    if (targetFiles != null)
                    {
                        tParameters.Add("what", "design");
                        tParameters.Add("target-files", targetFiles);
                    }

                    openedStartView = true;

                    _DialogService.Show("OrderOrderDialogue", tParameters, result => { });
                }
            }
        }

        /// <summary>
        /// With DoLastLoginAction set and no active session, an offline last session is resumed
        /// through SkipLogin with the stored credentials and no dialog; otherwise the login dialog
        /// opens in quickstart mode. In every other case the plain login dialog opens. The dialogs
        /// are modal, so the checks below see the state after the dialog closed.
        /// </summary>
        public void StartLogin()
        {
            if (!_UserService.AuthenticationInfo.IsAuthenticated && _UserService.Preferences.DoLastLoginAction)
            {
                if (_UserService.AuthenticationInfo.IsOfflineOnly)
                {
                    _UserService.SkipLogin(_UserService.AuthenticationInfo);
                }
                else
                {
                    var tParameters = new DialogParameters
                    {
                        {"quickstart", true},
                    };

                    _DialogService.ShowDialog("LoginDialogueView", tParameters, result => { });
                }
            }
            else
            {
                _DialogService.ShowDialog("LoginDialogueView", null, result => { });
            }

            // Failing or cancelling login publishes UnauthorizedAccess and skips the consent step.
            if (!_UserService.AuthenticationInfo.IsAuthenticated)
            {
                _UnauthorizedAccessEvent.Publish();
            }
            else
            {
                // Non-null only for online customers with printing center "1", so all other
                // sessions skip the consent step.
                var agreeableText = _UserService.DataTransferAcceptanceText;

                if (agreeableText != null)
                {
                    try
                    {
                        // The agreement file lives in the shared user data folder, so one
                        // acceptance covers every customer on this machine.
                        var tAgreement = new AgreeableText(agreeableText, Path.Combine(UserService.UserDataFolder, UserService.DATA_TRANSFER_AGREED_FILENAME));

                        var tAlreadyAgreed = false;

                        // If the stored agreement cannot be read, the user is asked again.
                        try
                        {
                            tAlreadyAgreed = tAgreement.IsAlreadyAgreed;
                        }
                        catch (Exception e)
                        {
                            e.TraceErrorException();
                        }

                        if (!tAlreadyAgreed)
                        {
                            var datenschutz = new Hyperlink(new Run("Datenschutzerklärung"))
                                              {
                                                  NavigateUri = new Uri("https://company.example/datenschutz/"),
                                              };

                            // The link opens in the system's default handler rather than
                            // navigating inside the dialog.
                            datenschutz.RequestNavigate += (s, e) => e.Uri.ToString().OpenInExplorer();

                            var innerSpan = new Span { FontSize = 14 };
                            innerSpan.Inlines.Add(agreeableText);
                            innerSpan.Inlines.Add(
                                "\n\n" + 
                                "Die Daten werden für keinen anderen Zweck als zur Auftragsbearbeitung verwendet und auch in keinem Fall an Dritte weitergegeben.\n" +
                                "Weitere Informationen dazu finden Sie in unserer ");
                            innerSpan.Inlines.Add(datenschutz);
                            innerSpan.Inlines.Add(".");

                            // RunInteraction is expected to return after the user has answered,
                            // since IsAccepted is read right after it.
                            var acceptance = new LegalAccept
                                             {
                                                 Headline = "Datenschutz-Information\n\nAchtung: Ihre Daten werden in Österreich weiterverarbeitet.",
                                                 Description = innerSpan,
                                                 ConfirmationRequest = "Ich habe die Erklärung zum Schutz meiner personenbezogenen Daten gelesen und verstanden und stimme der genannten Weitergabe und Verarbeitung zu.",
                                                 MaxWidth = 680,
                                             };

                            _PushyInteractionsService.RunInteraction(acceptance);

                            if (acceptance.IsAccepted)
                            {
                                try
                                {
                                    // A failed write is only traced, so the user will be asked
                                    // again on the next login.
                                    tAgreement.AgreeToCurrent();
                                }
                                catch (Exception e)
                                {
                                    e.TraceErrorException();
                                }
                            }
                            else
                            {
                                // Declining publishes UnauthorizedAccess, but the session set up
                                // by the login stays authenticated in the user service.
                                _UnauthorizedAccessEvent.Publish();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while building or showing the consent prompt is traced and
                        // login finishes without asking.
                        e.TraceErrorException();
                    }
                }
            }
        }
    }
}
