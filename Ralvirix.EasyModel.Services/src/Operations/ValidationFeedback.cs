/*
 * Turns validation flags stored on a configurable order into a single popup message for the user.
 */
using System;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Models.Data;
using Ralvirix.Services;

namespace Ralvirix.EasyModel.Services.Operations
{
    public class ValidationFeedback
    {
        /// <summary>
        /// Orders that are not OrderConfigurable produce nothing. Each check below overwrites the
        /// description, so the last matching check wins: a "plate" attachment beats an unexpected
        /// stump file, which beats a stump count mismatch, then gingiva files, then an implant jaw.
        /// For example, EditJaw "implant" together with a non-empty StumpFilesCount shows only the
        /// unexpected-stump-file text.
        /// </summary>
        public static void ShowValidationError(IPushyInteractionsService usingService, OrderMinimum order)
        {
            var implantOrder = order as OrderConfigurable;
            if (implantOrder == null) return;

            var info = new Info { Headline = Strings.OrderConfigurator_Popup_ValidationError_Headline, };

            if (implantOrder["EditJaw"] == "implant")
            {
                info.Description = Strings.OrderConfigurator_Popup_ValidationError_ImplantDetails;
            }

            if (!string.IsNullOrEmpty(implantOrder["HasGingivaFiles"]))
            {
                info.Description = Strings.String23;
            }

            // Only the two listed values set a message; any other value, including null, leaves
            // the current description.
            switch (implantOrder["StumpCountsMustMatch"])
            {
                case "stump-count-files":
                {
                    info.Description = Strings.OrderConfigurator_Popup_ValidationError_StumpFiles;
                    break;
                }

                case "stump-count-notation":
                {
                    info.Description = Strings.OrderConfigurator_Popup_ValidationError_StumpNotation;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(implantOrder["StumpFilesCount"]))
            {
                info.Description = Strings.OrderConfigurator_Popup_ValidationError_StumpUnexpectedFile;
            }

            if (implantOrder["Attachments"] == "plate")
            {
                // The plate name is formatted with an empty argument before being inserted into
                // the not-supported template.
                info.Description = String.Format(Strings.OrderConfigurator_Popup_ValidationError_ElementNotSupported,
                    String.Format(CatalogueTexts.AttachmentType_Plate0, ""));
            }

            // No popup is shown when none of the checks matched, even if the order reported an
            // error.
            if (!string.IsNullOrEmpty(info.Description as string))
            {
                usingService.RunInteraction(info);
            }
        }
    }
}
