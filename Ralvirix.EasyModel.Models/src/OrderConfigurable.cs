using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Order with the details the staff need: order type, materials, model shape, extra pieces,
	/// the persons involved, and the dental notation on the jaw (EditJaw). The two jaw bones are
	/// enabled by the jaw scans among the files.
	/// </summary>
	[DataContract]
	public class OrderConfigurable : OrderMinimum, IHasDentalModelMaterials
	{
		[DataMember(Name = "edit-jaw")]
		private Jaw _EditJaw = new Jaw();
		public Jaw EditJaw => _EditJaw;

		[DataMember(Name = "type-ref")]
		private PersistentReference<OrderType> _TypeRef = new PersistentReference<OrderType>();
		private OrderType _OverrideType;
		/// <summary>
		/// The chosen type, or the override while one is set (not stored).
		/// </summary>
		public OrderType Type
		{
			get => _OverrideType ?? _TypeRef.Data;
			set { _TypeRef.Data = value; RaisePropertyChanged(); }
		}
		public OrderType OverrideType
		{
			get => _OverrideType;
			set => SetProperty(ref _OverrideType, value, () => RaisePropertyChanged(nameof(Type)));
		}

		public virtual IEnumerable<OrderType> AvailableTypes => Catalogue.OrderTypes;
		public virtual bool IsTypeConfigurable => true;

		[DataMember(Name = "print-model-shape-ref")]
		private PersistentReference<ModelShape> _PrintModelShapeRef = new PersistentReference<ModelShape>();
		public ModelShape PrintModelShape
		{
			get => _PrintModelShapeRef.Data;
			set { _PrintModelShapeRef.Data = value; RaisePropertyChanged(); }
		}

		[DataMember(Name = "material-model-ref")]
		private PersistentReference<Material> _MaterialModelRef = new PersistentReference<Material>();
		public Material MaterialModel
		{
			get => _MaterialModelRef.Data;
			set { _MaterialModelRef.Data = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(MaterialsCombinedNames)); }
		}

		[DataMember(Name = "material-stump-ref")]
		private PersistentReference<Material> _MaterialStumpRef = new PersistentReference<Material>();
		public Material MaterialStump
		{
			get => _MaterialStumpRef.Data;
			set { _MaterialStumpRef.Data = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(MaterialsCombinedNames)); }
		}

		public virtual bool IsForcingModelMaterial => false;
		public virtual bool IsForcingStumpMaterial => false;
		public virtual bool IsForcingModelShape => false;
		public virtual bool IsTechnicianRequired => false;
		public virtual bool IsModelPlateRequestAvailable => true;

		/// <summary>
		/// The stump material matters only with removable parts in the notation.
		/// </summary>
		public bool IsMaterialStumpConfigurable => !IsForcingStumpMaterial && EditJaw.ToothSpotModifier.Any(t => t is RemovableBase);

		public string MaterialsCombinedNames => IsMaterialStumpConfigurable ? $"{MaterialModel?.Name} / {MaterialStump?.Name}" : MaterialModel?.Name;

		[DataMember(Name = "doctor")]
		public Patient Doctor { get; private set; } = new Patient();
		[DataMember(Name = "technician")]
		public Patient Technician { get; private set; } = new Patient();

		private string _Tag = "";
		[DataMember(Name = "tag")]
		public string Tag
		{
			get => _Tag;
			set => SetProperty(ref _Tag, value);
		}

		[DataMember(Name = "model-plate-request-ref")]
		private PersistentReference<ModelSelection> _ModelPlateRequestRef = new PersistentReference<ModelSelection>();
		public ModelSelection ModelPlateRequest
		{
			get => _ModelPlateRequestRef.Data;
			set { _ModelPlateRequestRef.Data = value; RaisePropertyChanged(); }
		}

		public virtual ModelSelection ModelPlates => ModelPlateRequest;

		[DataMember(Name = "model-duplicate-info-ref")]
		private PersistentReference<ModelSelection> _ModelDuplicateInfoRef = new PersistentReference<ModelSelection>();
		public ModelSelection ModelDuplicateInfo
		{
			get => _ModelDuplicateInfoRef.Data;
			set { _ModelDuplicateInfoRef.Data = value; RaisePropertyChanged(); }
		}

		[DataMember(Name = "sonderartikulation-ref")]
		private PersistentReference<Sonderartikulation> _SonderartikulationRef = new PersistentReference<Sonderartikulation>();
		public Sonderartikulation SonderartikulationChoice
		{
			get => _SonderartikulationRef.Data;
			set { _SonderartikulationRef.Data = value; RaisePropertyChanged(); RaisePropertyChanged(nameof(Sonderartikulation)); }
		}
		public virtual Sonderartikulation Sonderartikulation => SonderartikulationChoice;

		private string _SonderartikulationInformation = "";
		[DataMember(Name = "sonderartikulation-info")]
		public string SonderartikulationInformation
		{
			get => _SonderartikulationInformation;
			set => SetProperty(ref _SonderartikulationInformation, value);
		}

		private bool _IsMaxillaRotationSet;
		[DataMember(Name = "is-maxilla-rotation-set")]
		public bool IsMaxillaRotationSet
		{
			get => _IsMaxillaRotationSet;
			set => SetProperty(ref _IsMaxillaRotationSet, value);
		}

		private RemovableParameterSet _BestParameterSet;
		/// <summary>
		/// The parameter set that fits the order's customer best; set by whoever knows the sets.
		/// </summary>
		public RemovableParameterSet BestParameterSet
		{
			get => _BestParameterSet;
			set => SetProperty(ref _BestParameterSet, value);
		}

		private IEnumerable<Scan> CoreScans => CoreFiles.CastSelect<Scan>().Where(t => t.Type != null);

		/// <summary>
		/// The scans that override a jaw scan for its additional model, by slot (0 maxilla,
		/// 1 mandible); null for an empty slot.
		/// </summary>
		public IList<FileMeta> AdditionalFilesAsList => Enumerable.Range(0, 2)
			.Select(i => (FileMeta)Files.CastSelect<Scan>().FirstOrDefault(t => t.Overrides && t.Type == Catalogue.ScanTypes[i])).ToList();

		public IEnumerable<FileMeta> OcclusionFiles => CoreScans.Where(t => t.Type.IsOcclusion);
		public IEnumerable<FileMeta> AbutmentFiles => CoreScans.Where(t => t.Type.HasAbutments);
		public bool HasGingivaFiles => CoreScans.Any(t => t.Type.IsGingiva);

		/// <summary>
		/// The jaw scan per bone (0 maxilla, 1 mandible), null where there is none.
		/// </summary>
		public Scan[] JawBoneFiles => Enumerable.Range(0, 2).Select(i => CoreScans.FirstOrDefault(t => t.Type.IsJawBone && t.Type.JawBoneTypeId == i)).ToArray();

		public int CoreMaxillaCount => CoreScans.Count(t => t.Type.IsJawBone && t.Type.JawBoneTypeId == Catalogue.JawBoneTypeId_Maxilla);
		public int CoreMandibleCount => CoreScans.Count(t => t.Type.IsJawBone && t.Type.JawBoneTypeId == Catalogue.JawBoneTypeId_Mandible);
		public virtual bool HasTooLittleJaws => CoreMaxillaCount + CoreMandibleCount == 0;
		public bool HasTooManyJaws => CoreMaxillaCount > 1 || CoreMandibleCount > 1;

		/// <summary>
		/// Adds the material of the part, e.g. "AB2C4_Model_Base_1.stl" for a jaw bone becomes
		/// "AB2C4_Model_Base_1_White.stl"; other scan types keep their name.
		/// </summary>
		public string AppendAppropriateManufacturingInfoToFileName(string fileName, ScanType type)
		{
			var material = type?.IsRemoveable == true ? MaterialStump : type?.IsJawBone == true ? MaterialModel : null;
			if (string.IsNullOrEmpty(material?.ShortName))
				return fileName;
			var extension = Path.GetExtension(fileName);
			return fileName.Substring(0, fileName.Length - extension.Length) + "_" + material.ShortName.Replace(' ', '_') + extension;
		}

		public virtual void ClearCache(int variant = 0)
		{
			foreach (var bone in EditJaw.Bones)
				bone.ClearCache(variant);
			foreach (var modifier in EditJaw.ToothSpotModifier)
				modifier.ClearCache(default);
		}

		public OrderConfigurable()
		{
			EditJaw.ToothSpotModifier.CollectionChanged += OnToothSpotModifierChanged;
			FilesChanged += (o, e) => UpdateBonesEnabled();
			AttachJaw();

			RegisterValidatableProperty(nameof(Type), () => BooleanValidation(Type != null));
			RegisterValidatableProperty(nameof(MaterialModel), () => BooleanValidation(MaterialModel != null));
			RegisterValidatableProperty(nameof(MaterialStump), () => BooleanValidation(!IsMaterialStumpConfigurable || MaterialStump != null));
			RegisterValidatableProperty(nameof(PrintModelShape), () => BooleanValidation(PrintModelShape != null));
			RegisterValidatableProperty(nameof(Technician), () => BooleanValidation(!IsTechnicianRequired || !string.IsNullOrWhiteSpace(Technician.FullName)));
			// The keys below are read by the validation feedback of the services.
			RegisterValidatableProperty(nameof(EditJaw), () => EditJaw.ToothSpotModifier.OfType<Implant>().Any(t => { t.ValidateOnce(); return t.Error != null; }) ? "implant" : null);
			RegisterValidatableProperty(nameof(HasGingivaFiles), () => BooleanValidation(!(HasGingivaFiles && Type?.IsDesignedHere == true)));
			RegisterValidatableProperty("StumpFilesCount", () => BooleanValidation(!(Type?.IsDesignedHere == true && StumpFilesCount > 0)));
			RegisterValidatableProperty("StumpCountsMustMatch", DetermineStumpCountError);
			RegisterValidatableProperty("Attachments", () => this is OrderPrintCreatable p && p.Attachments.Any(t => t is Attachment_Plate0) && !p.SupportedAttachmentTypes.Any(t => t is AttachmentType_Plate0) ? "plate" : null);
		}

		private int StumpFilesCount => CoreScans.Count(t => t.Type.IsRemoveable);

		/// <summary>
		/// Stump files are the removable parts as they are printed, so they must match the notation
		/// when the staff get them (always for designed files, else as soon as there is one).
		/// </summary>
		private string DetermineStumpCountError()
		{
			if (Type == null || Type.IsDesignedHere || (!Type.IsDesigned && StumpFilesCount == 0))
				return null;
			var notation = EditJaw.ToothSpotModifier.Count(t => t is RemovableBase);
			if (StumpFilesCount < notation)
				return "stump-count-files";
			if (StumpFilesCount > notation)
				return "stump-count-notation";
			return null;
		}

		protected override string DetermineFilesContentError()
		{
			return HasTooLittleJaws ? "*" : base.DetermineFilesContentError();
		}

		protected override void OnFilePropChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnFilePropChanged(sender, e);
			UpdateBonesEnabled();
		}

		private void UpdateBonesEnabled()
		{
			var files = JawBoneFiles;
			for (var i = 0; i < 2; i++)
				EditJaw.Bones[i].IsEnabled = files[i] != null;
		}

		/// <summary>
		/// The bones and the modifiers of the notation belong to this order and take their
		/// materials from it.
		/// </summary>
		private void AttachJaw()
		{
			foreach (var bone in EditJaw.Bones)
				bone.InOrder = this as OrderPrintCreatable;
			foreach (var modifier in EditJaw.ToothSpotModifier)
				AttachModifier(modifier, true);
			UpdateBonesEnabled();
		}

		private void AttachModifier(ToothSpotModifierBase modifier, bool attach)
		{
			modifier.Materials = attach ? this : null;
			modifier.InOrder = attach ? this as OrderPrintCreatable : null;
		}

		private void OnToothSpotModifierChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			e.ForEachOldNew<ToothSpotModifierBase>(t => AttachModifier(t, false), t => AttachModifier(t, true));
			RaisePropertyChanged(nameof(EditJaw));
			RaisePropertyChanged(nameof(IsMaterialStumpConfigurable));
		}

		/// <summary>
		/// Loading replaces the bones of the jaw, so they are attached again.
		/// </summary>
		[OnDeserialized]
		private void OrderConfigurable_OnDeserialized(StreamingContext context)
		{
			AttachJaw();
		}
	}
}
