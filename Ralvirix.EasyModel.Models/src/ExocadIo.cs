/*
 * Moves dental data between the app's tooth spots and exocad exchange files. It reads preparation
 * margins and implant poses from an XML scan-info file, reads a single margin from an XYZ text
 * file, and writes each removable's margin out as XYZ. Both scan-info importers share one loop: it
 * deserializes the file, matches each listed tooth to a spot by name, and hands that spot's
 * modifier, cast to the wanted type, to a per-tooth callback. Points read in pass through the
 * manufacturing-industry coordinate conversion, and points written out go through the reverse one,
 * all inside an English culture scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpDX;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.MeshHelixSharpDx;
using Ralvirix.Models;
using Ralvirix.Models.Exocad;
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.EasyModel.Models
{
    public static class ExocadIo
    {
        public static void ImportSeamsFromScaninfo(IEnumerable<ToothSpot> toothSpots, string filePath)
        {
            ImportScaninfoCommon<RemovableBase>(toothSpots, filePath, (info, tooth, removable) =>
            {
                // A tooth with no matching removable is an error only when it carries a margin; a
                // tooth without a margin is skipped silently.
                if (removable == null)
                {
                    if (tooth.PreparationMargin == null)
                        return;
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ImportScaninfoCommon_NoMatchingToothHere, tooth.Number));
                }
                if (tooth.PreparationMargin == null)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ExocadIo_Fail_SingleFile_FileContainsNoSeam, tooth.Number));

                // Only margins from teeth whose scan file is not an OBJ get the coordinate
                // conversion; a missing file name counts as an empty string.
                var forCad = !(tooth.ToothScanFileName ?? string.Empty).Is(FileFormats.OBJ);
                removable.TheSurfaceSeam.Clear();
                foreach (var v in tooth.PreparationMargin)
                {
                    var p = v.ToDotNet().ToSharpDX();
                    if (forCad)
                        p = p.FromManufacturingIndustry();
                    removable.TheSurfaceSeam.Points.Add(new SurfaceSample() { Position = p });
                }
                removable.TheSurfaceSeam.Closed = true;
            });
        }
        /// <summary>
        /// Sets each matching implant's local pose from the tooth's implant-geometry matrix and the
        /// file-wide matrix to the scan data files; each missing piece raises its own per-tooth
        /// error.
        /// </summary>
        public static void ImportImplantsFromScaninfo(IEnumerable<ToothSpot> toothSpots, string filePath)
        {
            ImportScaninfoCommon<Implant>(toothSpots, filePath, (info, tooth, implant) =>
            {
                if (implant == null)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ImportScaninfoCommon_NoMatchingToothHere, tooth.Number));
                if (!tooth.MatrixImplantGeometry.HasValue)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ExocadIo_Fail_NoImplantTransform, tooth.Number));
                if (!info.MatrixToScanDataFiles.HasValue)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, Strings.ExocadIo_Fail_NoTransformToScan);

                var toScanData = new Pose(info.MatrixToScanDataFiles.Value.ToDotNet());
                var iGeometry = new Pose(tooth.MatrixImplantGeometry.Value.ToDotNet());
                var typeCorrection = ManufacturingIndustryCoordinateSystem.ToPose;
                // The result combines the fixed FromPose, the implant geometry pose taken against
                // the scan-data pose, and the fixed ToPose, in that order.
                var iResult = ManufacturingIndustryCoordinateSystem.FromPose + (iGeometry-toScanData) + typeCorrection; // global/exocad!!!
                implant.PoseLocal = new SharpDxPose(iResult.ToMatrix().ToSharpDX());
            });
        }
        /// <summary>
        /// Spot lookup takes the first spot whose Name equals the tooth number, and the callback
        /// gets null when no spot matches or its modifier is not a T. An InfoExceptionBase from one
        /// tooth is traced and collected so the remaining teeth still run; afterwards the collected
        /// errors are thrown together, while changes made for other teeth stay in place. Other
        /// exception types stop the loop at once.
        /// </summary>
        private static void ImportScaninfoCommon<T>(IEnumerable<ToothSpot> toothSpots, string filePath, Action<ScanInfo, ScanTooth, T> action) where T : ToothSpotModifierBase
        {
            using (var cultureScope = new CultureScope(Cultures.ENGLISH))
            {
                var fileContent = File.ReadAllText(filePath);
                var info = fileContent.DeserializeXml<ScanInfo>();

                if (info.Teeth == null)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, Strings.ExocadIo_Fail_NoTeethCollection);
                var warnings = new List<InfoExceptionBase>();

                foreach (var tooth in info.Teeth)
                {
                    try
                    {
                        // find corresponding spot
                        var spot = toothSpots.FirstOrDefault(t => t.Name == tooth.Number);
                        var modifier = spot?.Modifier as T;
                        action.Invoke(info, tooth, modifier);
                    }
                    catch (InfoExceptionBase ex)
                    {
                        ex.TraceError(true, false);
                        warnings.Add(ex);
                    }
                }

                if (warnings.Count > 0)
                    throw new AggregateInfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, Strings.ImportScaninfoCommon_WarningCollectionPreamble, warnings);
            }
        }

        /// <summary>
        /// The two characters just before the margin suffix name the spot, so for project-12
        /// followed by the suffix the spot is 12; shorter names are rejected.
        /// </summary>
        public static void ImportSeamFromXyz(IEnumerable<ToothSpot> toothSpots, string filePath)
        {
            using (var cultureScope = new CultureScope(Cultures.ENGLISH))
            {
                var fileName = Path.GetFileName(filePath);
                if (!fileName.EndsWith(FileFormats.XYZ_MARGIN_SUFFIX, StringComparison.InvariantCultureIgnoreCase))
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ExocadIo_Fail_WrongExtension, fileName, FileFormats.XYZ_MARGIN_SUFFIX));
                var withoutExtension = fileName.Substring(0, fileName.Length - FileFormats.XYZ_MARGIN_SUFFIX.Length);
                if (withoutExtension.Length < 2)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ExocadIo_Fail_CantReadToothNumberFromFileName, fileName));
                var spotName = withoutExtension.Substring(withoutExtension.Length-2);

                // find corresponding spot
                var spot = toothSpots.FirstOrDefault(t => t.Name == spotName);
                var modifier = spot?.Modifier as RemovableBase;
                if (modifier == null)
                    throw new InfoExceptionBase(Strings.ExocadIo_Fail_SingleFile_Header, string.Format(Strings.ExocadIo_Fail_NoToothExisting, spotName));

                // actually import the stuff
                modifier.TheSurfaceSeam.Clear();

                var lines = File.ReadLines(filePath);
                foreach (var line in lines)
                {
                    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Lines with fewer than three space-separated fields are skipped, which
                    // includes the point-count line written by ExportAllSeamsAsXyz; fields past
                    // the third are ignored.
                    if (parts.Length < 3)
                        continue;
                    var position = new Vector3(float.Parse(parts[0]), float.Parse(parts[1]), float.Parse(parts[2]));
                    modifier.TheSurfaceSeam.Points.Add(new SurfaceSample() { Position = position.FromManufacturingIndustry()});
                }
                modifier.TheSurfaceSeam.Closed = true;
            }
        }

        /// <summary>
        /// Spots whose modifier is not a removable are skipped. Each file holds a point-count line,
        /// then one X Y Z line per seam point, and an existing file of that name is overwritten.
        /// </summary>
        public static void ExportAllSeamsAsXyz(IEnumerable<ToothSpot> toothSpots, string targetFolder, string projectName)
        {
            using var cultureScope = new CultureScope(Cultures.ENGLISH);

            foreach (var spot in toothSpots)
            {
                var removable = spot.Modifier as RemovableBase;
                if (removable == null)
                    continue;

                // With project P and spot 12 the file is P-12 plus the suffix, which
                // ImportSeamFromXyz reads back as spot 12.
                var spotName = spot.Name + FileFormats.XYZ_MARGIN_SUFFIX;
                if (!string.IsNullOrWhiteSpace(projectName))
                {
                    spotName = string.Join('-', projectName, spotName); // don't use Path.Combine as the Name is not guaranteed to be a valid file name (e.g., TMP project's RB with name "body")
                }
                var fileName = Path.Combine(targetFolder, spotName);

                var theLine = EnumerableExtensions.Create(removable.TheSurfaceSeam.Points.Count.ToString()).Concat(removable.TheSurfaceSeam.Points.Select(t => t.Position.ToManufacturingIndustry()).Select(t => $"{t.X} {t.Y} {t.Z}"));
                File.WriteAllLines(fileName, theLine);
            }
        }
    }
}
