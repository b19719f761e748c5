/*
 * Builds a plain-text order document by filling placeholder tokens in text templates read from
 * application resources. The main template depends on whether the order is configurable. Separate
 * entry templates for scans, tooth spots, implants and removables are filled one by one and joined
 * into the {Files} and {Dental} blocks. Every substitution goes through ReplaceToken, so null or
 * empty values print a localized default text. Any failure is reported through ErrorHandling and
 * yields a fixed fallback message, but failures while listing jobs or model plates are reported
 * and the build carries on.
 */
using prirotra.DotNet;
using static prirotra.DotNet.Abbreviations;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Models;
using Ralvirix.Environment.WpfExtensions;
using Ralvirix.Models.Data;
using System;

namespace Ralvirix.EasyModel.Services
{
    public static class OrderToRalvirixStaff
    {
        /// <summary>
        /// Minimum orders return after the file list, so the patient, material and dental tokens
        /// are filled only for OrderConfigurable orders.
        /// </summary>
        public static string CreateDocumentText(OrderMinimum pFor, IUserService userService, CatalogueUpdateService catalogueUpdateService)
        {
            try
            {
                // The configurable template holds extra tokens that the minimum template does not
                // have, and these are filled further down.
                var template = pFor is OrderConfigurable ?
                    ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Configurable.txt")) :
                    ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Minimum.txt"));
                var templateScan = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Entry_Scan.txt"));

                var templateToothSpot = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Entry_ToothSpot.txt"));
                var templateImplant = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Entry_Implant.txt"));
                var templateRemovable = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Order_Entry_Removable.txt"));

                ReplaceToken(ref template, "{AppVersion}", ApplicationInfo.ProductVersion);

                ReplaceToken(ref template, "{CustomerNumber}", userService.AuthenticationInfo.CustomerNumber);
                ReplaceToken(ref template, "{Id}", pFor.ExchangeId);
                ReplaceToken(ref template, "{RandomId}", pFor.FixedRandomId);
                ReplaceToken(ref template, "{SentTime}", pFor.SentTime.ToString("g"));
                ReplaceToken(ref template, "{Remarks}", pFor.Remarks);

                // Job errors are caught here so the rest of the document is still built; in that
                // case the {Jobs} token stays in the text unreplaced.
                try
                {
                    var jobs = "";
                    var result = OrderJobOperations.DetermineJobs(pFor);
                    foreach (var job in result)
                    {
                        // Each job name goes on its own line; with no jobs the string stays empty
                        // and ReplaceToken writes the default text.
                        jobs += job.Name + "\n";
                    }
                    ReplaceToken(ref template, "{Jobs}", jobs);
                }
                catch (Exception ex)
                {
                    ErrorHandling.DealMessageError(ex);
                }

                var files = "";
                foreach (var file in pFor.Files)
                {
                    // Each file gets a fresh copy of the scan template, so tokens filled for one
                    // file never carry over to the next.
                    var scan = templateScan;
                    ReplaceToken(ref scan, "{FileName}", file.FileName);
                    // Only Scan entries carry a type; for other files {Type} gets the empty-entry
                    // default.
                    ReplaceToken(ref scan, "{Type}", (file as Scan)?.Type?.Name);

                    // Entries are separated by a blank line; with no files {Files} gets the
                    // default text.
                    files += scan + "\n\n";
                }
                ReplaceToken(ref template, "{Files}", files);

                var cs = pFor as OrderConfigurable;
                if (cs == null)
                    return template;

                ReplaceToken(ref template, "{Type}", cs.Type.Name);
                ReplaceToken(ref template, "{ForPatient.FullName}", cs.ForPatient.FullName);
                ReplaceToken(ref template, "{Doctor.FullName}", cs.Doctor.FullName);
                ReplaceToken(ref template, "{Technician.FullName}", cs.Technician.FullName);

                // Orthodontia orders always print a fixed catalogue text here instead of the
                // selected print model shape.
                string printModelShapeName = cs is OrderDesignOrthodontia ? CatalogueTexts.Shape_ForOrthodontist : cs.PrintModelShape.Name;
                ReplaceToken(ref template, "{PrintModelShape}", printModelShapeName);
                ReplaceToken(ref template, "{MaterialModel}", cs.MaterialModel.Name);
                // When the stump material is not configurable, the empty string is turned into the
                // default text by ReplaceToken.
                ReplaceToken(ref template, "{MaterialStump}", cs.IsMaterialStumpConfigurable ? cs.MaterialStump.Name : string.Empty);

                ReplaceToken(ref template, "{Tag}", cs.Tag);

                ReplaceToken(ref template, "{SondArtChoice}", cs.Sonderartikulation?.Name);
                ReplaceToken(ref template, "{SondArtInfo}", cs.SonderartikulationInformation);
                try
                {
                    ReplaceToken(ref template, "{ModelPlateRequest}", cs.ModelPlates?.Name);
                }
                catch (Exception ex)
                {
                    ErrorHandling.DealMessageError(ex);
                }
                ReplaceToken(ref template, "{ModelDuplicateInfo}", cs.ModelDuplicateInfo.Name);

                var files2 = cs.AdditionalFilesAsList;
                // Only the first two additional files are shown; a null entry prints the default
                // text.
                ReplaceToken(ref template, "{AdditionalFiles[0]}", files2[0]?.FileName);
                ReplaceToken(ref template, "{AdditionalFiles[1]}", files2[1]?.FileName);

                // The note depends on whether the last catalogue parameter update succeeded.
                ReplaceToken(ref template, "{DentalMessage}", catalogueUpdateService.IsUpToDate ?
                    "Die Parametersätze wurden zuletzt erfolgreich aktualisiert." :
                    "WARNUNG: Die Abstandswerte sind möglicherweise veraltet. Die Parametersätze konnten nicht erfolgreich aktualisiert werden.");

                var dental = "";

                // Tooth spots are listed only for shapes that require modifiers; otherwise
                // {Dental} gets the default text.
                if (cs.PrintModelShape.RequiresModifiers)
                {
                    foreach (var mod in cs.EditJaw.ToothSpots)
                    {
                        var toothSpot = templateToothSpot;
                        ReplaceToken(ref toothSpot, "{Name}", mod.Name);
                        if (mod.CutGingiva)
                        {
                            // {Name} is already filled, so the one filled spot text gives one line
                            // per modifier. A spot with CutGingiva and a modifier adds two lines:
                            // a Gingiva line, then a line with the modifier's name.
                            string ars = toothSpot.Replace("{Modifier}", "Gingiva");
                            dental += ars + "\n";
                        }
                        if (mod.Modifier != null)
                        {
                            var tooth2 = toothSpot.Replace("{Modifier}", mod.Modifier.Name);
                            dental += tooth2 + "\n";

                            string toothMod = null;
                            // Implants and removable bases add a detail block after their name
                            // line. Other modifier types leave toothMod null and add only the name
                            // line.
                            switch(mod.Modifier)
                            {
                                case Implant implant:
                                    toothMod = templateImplant;

                                    ReplaceToken(ref toothMod, "{Manufacturer}", implant.Manufacturer?.Name);
                                    ReplaceToken(ref toothMod, "{System}", implant.System?.Name);
                                    ReplaceToken(ref toothMod, "{CustomSystemDescription}", implant.CustomSystemDescription);
                                    break;
                                case RemovableBase removable:
                                    toothMod = templateRemovable;

                                    ReplaceToken(ref toothMod, "{Count}", removable.IsManufacturedTwice ?
                                        "JA" : "nein");
                                    // NaN marks a spacing that has not been set yet. Other values
                                    // print with three decimals, so 0.05 gives "0.050".
                                    var sideString = double.IsNaN(removable.SpacingConeSide) ? "noch undefiniert" : removable.SpacingConeSide.ToString("0.000");
                                    ReplaceToken(ref toothMod, "{SpacingConeSide}", sideString);
                                    break;
                            }

                            if (!string.IsNullOrWhiteSpace(toothMod))
                                dental += toothMod + "\n";
                        }
                    }
                }
                ReplaceToken(ref template, "{Dental}", dental);

                return template;
            }
            catch (Exception ex)
            {
                ErrorHandling.DealMessageError(ex);
            }
            // Reached only after the outer catch, so callers get this message instead of a partly
            // filled document.
            return "Dokumenterstellung war nicht möglich. Info in trace.txt";
        }

        private static void ReplaceToken(ref string pIn, string pToken, string pWith)
        {
            // String.Replace changes every occurrence of the token, so a token used twice in a
            // template is filled in both places.
            pIn = pIn.Replace(pToken, !string.IsNullOrEmpty(pWith) ? pWith : Strings.OrderDocument_EmptyEntryDefault_Text);
        }
    }
}
