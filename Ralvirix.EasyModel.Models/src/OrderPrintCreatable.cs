/*
 * Models an order that is designed and printed here: it keeps persisted settings such as the
 * printer category, output directory override, manufacturing settings, gingiva cuts and
 * attachments, and turns the edited jaw into a sequence of mesh and scan pairs for manufacturing.
 * DesignOutputGeometries walks the bones, the removable tooth spots, the gingiva cuts and the ID
 * plate, and sends each one through DesignOutputGeometryPart. That method builds the file name and
 * may transform the mesh. Collection handlers keep each attachment's and gingiva cut's InOrder
 * pointing at this order. OnPropertyChanged chains notifications so that derived flags refresh
 * when Type or BestParameterSet changes. The constructor and the deserialization callback both run
 * OnDeserializedOrConstructed, which subscribes to the jaw bases. SetFilesForUpload and
 * ConvertBackFromUpload save and restore the file list around an upload conversion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Environment;
using Ralvirix.Models;
using Strings = Ralvirix.EasyModel.Localization.Strings;

namespace Ralvirix.EasyModel.Models
{
    /// <summary>
    /// Only members marked DataMember are serialized. _OriginalFiles, _AreAllFilesAligned and
    /// _DesignOutputGeometriesAssembled are therefore not stored with the order.
    /// </summary>
    [DataContract]
    public class OrderPrintCreatable : OrderConfigurable, IAffectedByPreferences
    {
        /// <summary>
        /// Set by the first ConsiderPreferences call, so later calls no longer overwrite
        /// DesignOutputGeometriesAssembled with the stored preference. Because it is persisted,
        /// this holds across save and load.
        /// </summary>
        [DataMember(Name = "preferencesConsidered")]
        protected bool _PreferencesConsidered = false;

        /// <summary>
        /// Only the id is stored. PrinterCategory resolves it against the catalogue on each read.
        /// </summary>
        [DataMember(Name = "printerCategoryId")]
        protected int _PrinterCategoryId = 0;

        protected string _OriginalPatientName = null;

        /// <summary>
        /// Holds the file list that SetFilesForUpload replaced. Null means no upload swap is
        /// active.
        /// </summary>
        protected ObservableCollection<FileMeta> _OriginalFiles = null;

        public PrinterCategory PrinterCategory
        {
            // Returns null when no catalogue entry has the stored id.
            get => Catalogue.PrinterCategories.FirstOrDefault(t => t.Id == _PrinterCategoryId);
            // The value must not be null, because its Id is read directly. Only the id is kept.
            set => _PrinterCategoryId = value.Id;
        }

        [DataMember(Name = "outputDirectoryOverride")]
        private string _OutputDirectoryOverride = "";
        public string OutputDirectoryOverride
        {
            get => _OutputDirectoryOverride;
            set => SetProperty(ref _OutputDirectoryOverride, value);
        }

        public virtual bool IsCopyableForUser => false;

        /// <summary>
        /// While this is false, the PrinterCategory validation registered in the constructor passes
        /// even with no category set.
        /// </summary>
        public virtual bool IsPrinterSelectionEnabled => false;

        /// <summary>
        /// Linkage attachments are never offered. xSNAP bases are offered only when the xSNAP
        /// license check passes. Every other catalogue type is offered.
        /// </summary>
        public virtual IEnumerable<AttachmentTypeBase> SupportedAttachmentTypes => Catalogue.AttachmentTypes
            .Where(t => t switch
            {
                AttachmentType_OrthodontiaLinkage _ => false,
                AttachmentType_xSNAP_Base _ => WupiCached.CheckLicense(WUPI.ServiceType.xSNAP),
                _ => true
            });

        private bool _AreAllFilesAligned = false;

        public bool AreAllFilesAligned
        {
            get => _AreAllFilesAligned;
            set => SetProperty(ref _AreAllFilesAligned, value);
        }

        /// <summary>
        /// Implant spots whose system is null or has no mesh archive path.
        /// </summary>
        public IEnumerable<Implant> DesignUnsupportedImplants =>
            EditJaw.ToothSpotModifier
                .Where(t => t is Implant c
                            && string.IsNullOrEmpty(c.System?.MeshArchivePath)
                ).Cast<Implant>();

        /// <summary>
        /// Kept as an alias; both accessors go straight to EditJaw.PoseLocal.
        /// </summary>
        [Obsolete("now Jaw.PoseLocal")]
        public SharpDxPose BaseSystemPose
        {
            get => EditJaw.PoseLocal;
            set => EditJaw.PoseLocal = value;
        }

        /// <summary>
        /// Its Text follows FixedRandomId through FixedRandomIdChanged. Its plate mesh is the ID
        /// plate used in DesignOutputGeometries.
        /// </summary>
        public PhysicalId PhysicalId { get; } = new PhysicalId();

        /// <summary>
        /// When true, DesignOutputGeometryPart transforms every part that has a pose, and makes
        /// that pose relative to the jaw first.
        /// </summary>
        public virtual bool DesignOutputGeometriesToScan => false;

        /// <summary>
        /// determined by environment
        /// </summary>
        public bool IsDesignOutputGeometriesAssembledForced =>
            BestParameterSet?.IsForRalvirix ?? false;

        /// <summary>
        /// Not persisted; defaults to true. ConsiderPreferences overwrites it once from
        /// Preferences.LastDesignOutputGeometriesAssembled.
        /// </summary>
        private bool _DesignOutputGeometriesAssembled = true;

        public bool DesignOutputGeometriesAssembled
        {
            // A forced value wins over the stored user choice, so setting this property has no
            // visible effect while the parameter set is for Ralvirix.
            get => IsDesignOutputGeometriesAssembledForced ||
                   _DesignOutputGeometriesAssembled;
            set => SetProperty(ref _DesignOutputGeometriesAssembled, value);
        }

        [DataMember(Name = "designOutputGeometriesTotalPoses")]
        private bool _DesignOutputGeometriesTotalPoses = false;

        /// <summary>
        /// Reads false while posing is not enabled. The stored choice is kept, so it returns once
        /// posing is enabled again.
        /// </summary>
        public bool DesignOutputGeometriesTotalPoses
        {
            get => IsDesignOutputGeometriesTotalPosesEnabled ? 
                _DesignOutputGeometriesTotalPoses : false;
            set => SetProperty(ref _DesignOutputGeometriesTotalPoses, value);
        }

        /// <summary>
        /// A null Type counts as not printed here. Any xSNAP attachment disables posing.
        /// </summary>
        public bool IsDesignOutputGeometriesTotalPosesEnabled =>
            !Attachments.Any(t => t is Attachment_xSNAP_Base) && Type?.IsPrintedHere == true ;

        /// <summary>
        /// Builds the virtual Scan for one output part and optionally moves the mesh. A null
        /// totalPose leaves the mesh untouched; the assembly and the separate plate use this.
        /// </summary>
        protected Tuple<MeshHandle, Scan> DesignOutputGeometryPart(
            MeshHandle geo, string fileName, ScanType scanType, 
            SharpDxPose? totalPose)
        {
            if (geo is null)
            {
                throw new ArgumentNullException(nameof(geo));
            }

            // For example, id "A1" and fileName "x" give "A1_" plus the String15 text plus
            // "_x.stl".
            fileName = string.Join('_', FixedRandomId, Strings.String15, fileName) + ".stl";
            // Manufacturing info is appended only when both conditions hold. A null Type or a null
            // BestParameterSet skips it.
            if (Type?.IsPrintedHere == true && BestParameterSet?.IsForRalvirix == true)
            {
                fileName = AppendAppropriateManufacturingInfoToFileName(fileName, scanType);
            }

            // The Scan returned is virtual, so the 
            // 'geo' - not the scan file's content - is used for NC / printing.
            var scan = new Scan(fileName) { Type = scanType, IsVirtualOnly = true };

            if (totalPose != null)
            {
                // Without DesignOutputGeometriesToScan, the mesh moves only when the user enabled
                // total poses.
                var doTransform = DesignOutputGeometriesTotalPoses;

                if (DesignOutputGeometriesToScan)
                {
                    // Combines the part pose with the inverse of the jaw's local pose, and forces
                    // the transform, so scan output always comes out in the same frame.
                    totalPose = EditJaw.PoseLocal.Inverse + totalPose.Value;
                    doTransform = true;
                }

                // Manufacturing should be inside Jaw in order Position
                if (doTransform)
                {
                    // The mesh is replaced by the transformed result. The Scan and its name are
                    // not changed.
                    geo = geo!.Transformed(totalPose.Value.ToMatrix().ToDoubleArray());
                }
            }

            return new Tuple<MeshHandle, Scan>(geo!, scan);
        }

        /// <summary>
        /// A lazy iterator, so each enumeration rebuilds every mesh, including the ID plate. Parts
        /// come in this order: bones, then tooth spots, then gingiva cuts, then the separate plate
        /// when the output is not assembled.
        /// </summary>
        public virtual IEnumerable<Tuple<MeshHandle, Scan>> DesignOutputGeometries
        {
            get
            {
                var baseName = Strings.String16;
                string inPosition;
                // The "_in_position" suffix marks files whose meshes were moved by their total
                // pose.
                if (DesignOutputGeometriesTotalPoses)
                {
                    inPosition = "_in_position";
                }
                else
                {
                    inPosition = "";
                }

                // Places the plate at (0, 2, 0), facing -Y with -Z as up, before it is tagged into
                // the assembly or written on its own.
                var preparedMatrix =
                    Matrix4x4.CreateWorld(new Vector3(0, 2, 0), -Vector3.UnitY, -Vector3.UnitZ);
                var plateWithText = PhysicalId.PlateWithTextMesh.Value
                    .Transformed(preparedMatrix.Flatten().ToDoubleArray());

                foreach (var bone in EditJaw.Bones)
                {
                    // Bones without a scan produce no file.
                    if (bone.Scan is null)
                    {
                        continue;
                    }

                    var out1 = bone.BaseAnalogueDifference.At2Mesh!;

                    // The scan type is the first jaw-bone type matching the bone's JawBoneTypeId.
                    // It is null if the catalogue has no scan types or no match.
                    yield return DesignOutputGeometryPart(
                        out1,
                        $"{baseName}_{bone.Name}{inPosition}",
                        Catalogue.ScanTypes?.Where(t => t.IsJawBone && t.JawBoneTypeId == bone.JawBoneTypeId).FirstOrDefault(),
                        bone.BasePose
                    );
                }

                // Shared by the stumps and the separate ID plate.
                var geoScanType = Catalogue.ScanTypes?.FirstOrDefault(t => t.IsRemoveable);

                if (DesignOutputGeometriesAssembled)
                {
                    // Spots flagged IsManufacturedTwice appear twice. For example, three spots
                    // with one such spot give four meshes.
                    var allToothSpots = EditJaw.ToothSpotModifier.CastSelect<RemovableBase>()
                        .SelectMany(t => Enumerable.Repeat(t, t.IsManufacturedTwice ? 2 : 1));
                    var filled0 = allToothSpots.Select(t => t.ComponentsCache.Value.Physical.At2Mesh!).ToArray();

                    // With no removable spots, the assembled mode yields neither an assembly nor
                    // the plate.
                    if (filled0.Length > 0)
                    {
                        var stumpAssembly = RemovableBase.Assemble(filled0);
                        // In assembled mode the ID plate is tagged into the assembly instead of
                        // being written as its own file.
                        stumpAssembly = RemovableBase.TagAssembly(stumpAssembly, plateWithText);
                        yield return DesignOutputGeometryPart(
                            stumpAssembly,
                            Strings.StumpGroup,
                            geoScanType,
                            null
                        );
                    }
                }
                else
                {
                    // Separate mode yields each spot once, without doubling. Each spot is named
                    // after itself and its spot, and uses its own total pose.
                    foreach (var geo in EditJaw.ToothSpotModifier.CastSelect<RemovableBase>())
                    {
                        yield return DesignOutputGeometryPart(
                            geo.ComponentsCache.Value.Physical.At2Mesh!, geo.Name + "_" + geo.Spot.Name + inPosition, geoScanType, geo.PoseTotal()
                        );
                    }
                }

                var gingivaScanType = Catalogue.ScanTypes?.FirstOrDefault(t => t.IsGingiva);

                // The counter also advances for skipped cuts, so names keep each cut's position.
                // For example, if cut 0 has no kept mesh, cut 1 is still named "Name_1".
                var i = 0;
                foreach (var gingivaCut in GingivaCuts)
                {
                    // A cut without a kept mesh produces no file.
                    var out2 = gingivaCut.Kept?.At2Mesh;
                    if (out2 is null)
                    {
                        ++i;
                        continue;
                    }

                    yield return DesignOutputGeometryPart(
                        out2!,
                        $"{gingivaCut.Name}_{i}{inPosition}",
                        gingivaScanType,
                        gingivaCut.PoseTotal()
                    );

                    ++i;
                }

                if (!DesignOutputGeometriesAssembled)
                {
                    // The plate gets its own file only when the output is not assembled.
                    yield return DesignOutputGeometryPart(plateWithText, "Pseudo-ID", geoScanType, null);
                }
            }
        }

        /// <summary>
        /// Designed orders derive the plates from Attachment_Plate0 entries: JawBoneTypeId 0 marks
        /// the maxilla and 1 marks the mandible. First throws if no catalogue possibility matches
        /// that pair. Other orders return the user's ModelPlateRequest.
        /// </summary>
        public override ModelSelection ModelPlates
        {
            get
            {
                var type = Type;
                if (type == null)
                    throw new InvalidOperationException("order has no type");
                if (type.IsDesignedHere || type.IsDesigned)
                {
                    var max = Attachments.Any(t => (t as Attachment_Plate0)?.JawBoneTypeId == 0);
                    var mand = Attachments.Any(t => (t as Attachment_Plate0)?.JawBoneTypeId == 1);
                    return Catalogue.ModelSelectionPossibilities.First(t => t.HasMandible == mand && t.HasMaxilla == max);
                }

                return ModelPlateRequest;
            }
        }

        /// <summary>
        /// Design-upload orders keep the base value. Otherwise the choice is the first catalogue
        /// entry whose CanHaveInfo equals whether any xSNAP attachment exists, or null when the
        /// catalogue list is null.
        /// </summary>
        public override Sonderartikulation Sonderartikulation
        {
            get
            {
                if (Type == Catalogue.OrderTypeDesignUpload)
                {
                    return base.Sonderartikulation; // user would explicitly choose, if any
                }
                var has = Attachments.Any(t => t is Attachment_xSNAP_Base);
                return Catalogue.Sonderartikulations?.FirstOrDefault(t => t.CanHaveInfo == has);
            }
        }

        /// <summary>
        /// Copies user-facing data and the first two bones. Both jaws and from.JawBoneFiles must
        /// have at least two entries. Files and engravings are appended to what `to` already holds.
        /// </summary>
        public static void CopyForUser(OrderPrintCreatable from, OrderPrintCreatable to)
        {
            to.ForPatient.FullName = from.ForPatient.FullName;
            to.Doctor.FullName = from.Doctor.FullName;
            to.Technician.FullName = from.Technician.FullName;
            to.MaterialModel = from.MaterialModel;
            to.MaterialStump = from.MaterialStump;
            to.Tag = from.Tag;
            to.ModelPlateRequest = from.ModelPlateRequest;
            to.SonderartikulationChoice = from.SonderartikulationChoice;
            to.SonderartikulationInformation = from.SonderartikulationInformation;
            to.Type = from.Type;
            to.Remarks = from.Remarks;
            var bones = from.JawBoneFiles;
            for (var i = 0; i < 2; ++i)
            {
                var toBone = to.EditJaw.Bones[i];
                var fromBone = from.EditJaw.Bones[i];
                if (bones[i] is { } f)
                {
                    // ProcessedFile sets only Path, so Type is copied by hand. If the processed
                    // file exists it replaces the original, and the bone is marked auto-repaired
                    // but not done editing.
                    var scan = ProcessedFile(f);
                    scan.Type = f.Type;
                    if (File.Exists(scan.Path))
                    {
                        to.Files.Add(scan);
                        toBone.IsScanAutoRepaired = true;
                        toBone.IsEditingDone = false;
                    }
                    else
                    {
                        // With no processed file on disk, the original path is added and the bone
                        // flags stay as they were.
                        var scan1 = new Scan(f.Path) { Type = f.Type };
                        to.Files.Add(scan1);
                    }
                }

                toBone.PoseLocal = fromBone.PoseLocal;

                // The optimal ridge points need to be visible in Ridge 2D view when a file is opened.
                for (var j = 0; j < 3; ++j)
                {
                    toBone.Ridge.SetPoint(j, fromBone.Ridge.GetPoint(j));
                }
            }

            to.EditJaw.PoseLocal = from.EditJaw.PoseLocal;
            // Marks the copied jaw pose as set.
            to.EditJaw.IsPoseSet = true;
            to.PrintModelShape = from.PrintModelShape;

            foreach (var engraving in from.Attachments.CastSelect<Attachment_Engraving>())
            {
                // Each engraving is added as a new object built from the source engraving, not
                // shared with it.
                to.Attachments.Add(new Attachment_Engraving(engraving));
            }
        }

        [DataMember(Name = "the-manufacturing-settings")]
        public ManufacturingSettings TheManufacturingSettings { get; private set; } =
            new ManufacturingSettings();

        [DataMember(Name = "gingiva-cuts")]
        public ObservableCollection<GingivaCut> GingivaCuts { get; } =
            new ObservableCollection<GingivaCut>();

        [DataMember(Name = "attachments-typed")]
        public ObservableCollection<AttachmentBase> Attachments { get; } =
            new ObservableCollection<AttachmentBase>();

        public OrderPrintCreatable()
        {
            // These handlers set InOrder on items added later.
            Attachments.CollectionChanged += OnAttachmentsChanged;
            GingivaCuts.CollectionChanged += GingivaCutsChanged;

            // PrinterCategory is required only while printer selection is enabled.
            RegisterValidatableProperty(nameof(PrinterCategory), () => 
                BooleanValidation(PrinterCategory != null || !IsPrinterSelectionEnabled));

            OnDeserializedOrConstructed();
        }

        [OnDeserialized]
        void OrderPrintCreatable_OnDeserialized(StreamingContext streamingContext)
        {
            OnDeserializedOrConstructed();

            // Raising Type reruns the OnPropertyChanged chain, so IsFillMethodChangeAllowed and
            // the derived flags match the loaded type.
            RaisePropertyChanged(nameof(Type));
        }

        protected override void FixedRandomIdChanged(string from, string to)
        {
            base.FixedRandomIdChanged(from, to);

            // Keeps the engraved plate text equal to the order's id.
            PhysicalId.Text = FixedRandomId;
        }

        /// <summary>
        /// Shared by construction and deserialization. An override that skips the base call loses
        /// the jaw subscription.
        /// </summary>
        protected virtual void OnDeserializedOrConstructed()
        {
            SubscribeToJaw();
        }

        protected void SubscribeToJaw()
        {
            foreach (var i in EditJaw.Bones)
            {
                // A deep subscription, so nested changes under each bone's Base reach BaseChanged.
                i.Base.Subscribe(BaseChanged, deep: true);
            }
        }

        /// <summary>
        /// Any change to any bone base drops every attachment's Physical, whatever property
        /// changed.
        /// </summary>
        void BaseChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var stl in Attachments)
            {
                stl.Physical = null;
            }
        }

        void GingivaCutsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removed cuts lose their order link; added cuts point to this order.
            e.ForEachOldNew<GingivaCut>(
                oldi => oldi.InOrder = null, 
                newi => newi.InOrder = this);
        }

        void OnAttachmentsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            e.ForEachOldNew<AttachmentBase>(
                oldi => oldi.InOrder = null, 
                newi => newi.InOrder = this);
            // Adding or removing an xSNAP attachment can change whether total poses are enabled.
            RaisePropertyChanged(nameof(IsDesignOutputGeometriesTotalPosesEnabled));
        }

        /// <summary>
        /// Children are cleared with the default variant 0. Only the base call receives the
        /// caller's variant.
        /// </summary>
        public override void ClearCache(int variant = 0)
        {
            PhysicalId.Invalidate();
            foreach (var att in Attachments)
            {
                att.ClearCache(default);
            }
            foreach (var att in GingivaCuts)
            {
                att.ClearCache(default);
            }

            base.ClearCache(variant);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // A Type change with a null type leaves IsFillMethodChangeAllowed as it was, but still
            // refreshes both derived flags.
            if (e.PropertyName == nameof(Type))
            {
                var type = Type;
                if (type != null)
                {
                    TheManufacturingSettings.IsFillMethodChangeAllowed = type.IsPrintedHere;
                }
                RaisePropertyChanged(nameof(IsDesignOutputGeometriesAssembledForced));
                RaisePropertyChanged(nameof(IsDesignOutputGeometriesTotalPosesEnabled));
            }

            if (e.PropertyName == nameof(BestParameterSet))
            {
                RaisePropertyChanged(nameof(IsDesignOutputGeometriesAssembledForced));
            }

            // These two steps carry the flag changes on to the values that depend on them.
            if (e.PropertyName == nameof(IsDesignOutputGeometriesAssembledForced))
            {
                RaisePropertyChanged(nameof(DesignOutputGeometriesAssembled));
            }
            if (e.PropertyName == nameof(IsDesignOutputGeometriesTotalPosesEnabled))
            {
                RaisePropertyChanged(nameof(DesignOutputGeometriesTotalPoses));
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Returns null for null input. Assumes Extension has no dot and that Path ends with "."
        /// plus Extension.
        /// </summary>
        public static T ProcessedFile<T>(T pFile) where T : FileMeta, new()
        {
            if (pFile == null)
            {
                return null;
            }

            // Drops the extension and its dot and adds a suffix; e.g. "a/jaw.ply" becomes
            // "a/jaw_RalvirixProcessed.stl". Only Path is set on the result.
            var res = pFile.Path.Substring(0, pFile.Path.Length - pFile.Extension.Length - 1) + "_RalvirixProcessed.stl";
            var result = new T
            {
                Path = res
            };

            return result;
        }

        /// <summary>
        /// The manufacturing settings, the jaw and the engravings are updated on every call. The
        /// assembled flag is taken from the preferences only on the first call.
        /// </summary>
        public void ConsiderPreferences(Preferences source, RemovableParameterSet bestParameterSet)
        {
            TheManufacturingSettings.ConsiderPreferences(source, bestParameterSet);
            EditJaw.ConsiderPreferences(source, bestParameterSet);
            // A null Type also counts as not printed here, so engravings become non-additive.
            if (Type?.IsPrintedHere != true)
            {
                foreach (var engraving in Attachments.CastSelect<Attachment_Engraving>())
                {
                    engraving.IsAdditive = false;
                }
            }
            if (Type?.IsPrintedHere == true)
            {
                // The fill method changes only if the category exists and has a preferred fill
                // method.
                if (PrinterCategory?.PreferredFillMethod is { } fillMethod)
                    TheManufacturingSettings.TheFillMethod = fillMethod;
            }

            if (_PreferencesConsidered)
                return;

            DesignOutputGeometriesAssembled = source.LastDesignOutputGeometriesAssembled;
            _PreferencesConsidered = true;
        }

        public void ConvertToUpload()
        {
            // Stores the value computed for the current type as the explicit choice before the
            // override is set.
            SonderartikulationChoice = Sonderartikulation;
            OverrideType = Catalogue.OrderTypeUpload;
        }

        public void SetFilesForUpload(ObservableCollection<FileMeta> newFiles)
        {
            // Only the first swap saves the list, so repeated calls still keep the list held
            // before any swap.
            if (_OriginalFiles == null)
                _OriginalFiles = Files;

            Files = newFiles;
        }

        public void ConvertBackFromUpload()
        {
            OverrideType = null;
            // Without a prior swap the current files stay as they are. Only the type override is
            // cleared.
            if (_OriginalFiles != null)
            {
                Files = _OriginalFiles;
                _OriginalFiles = null;
            }
        }
    }
}
