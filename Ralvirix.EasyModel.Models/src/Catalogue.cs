/*
 * Holds the program's fixed choice lists for scans, orders, model shapes, printing and attachments
 * as static, read-only collections. Static initializers fill them in the order they are written,
 * and the static constructor then registers most entries in the shared persistent page table under
 * their proposed addresses. SetOnlineAvailability is the only member that changes state after
 * start-up: it flips IsOnline and asks every order type to re-announce IsAvailable.
 * ToothSpotModifierPrefabs is built only when it is first read, after registration has already
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using prirotra.DotNet;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Environment.Models;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// The fixed choices of the program. Every entry with an address is established in the
	/// persistent page table at first use, so that references stored in orders resolve to them.
	/// </summary>
	public static class Catalogue
	{
		/// <summary>
		/// The maxilla and mandible ids match the positions of the first two ScanTypes entries, and
		/// the order configurator compares a scan type's JawBoneTypeId with 0 before it allows its
		/// alignment mode.
		/// </summary>
		public const int JawBoneTypeId_None = -1;
		public const int JawBoneTypeId_Maxilla = 0;
		public const int JawBoneTypeId_Mandible = 1;

		/// <summary>
		/// [0] and [1] are the maxilla and the mandible, also used for the additional model scans.
		/// </summary>
		public static IList<ScanType> ScanTypes { get; } = new ScanType[]
		{
			new ScanType { Name = CatalogueTexts.ScanType_Maxilla, ProposedPersistentAdress = "maxilla", IsJawBone = true, JawBoneTypeId = JawBoneTypeId_Maxilla, MaxCountPerOrder = 1, MaxCountExceededError = Strings.OrderConfigurator_Files_HintTooManyJaws },
			new ScanType { Name = CatalogueTexts.ScanType_Mandible, ProposedPersistentAdress = "mandible", IsJawBone = true, JawBoneTypeId = JawBoneTypeId_Mandible, MaxCountPerOrder = 1, MaxCountExceededError = Strings.OrderConfigurator_Files_HintTooManyJaws },
			new ScanType { Name = CatalogueTexts.ScanType_MaxillaAbutment, ProposedPersistentAdress = "maxilla-abutment", HasAbutments = true, JawBoneTypeId = JawBoneTypeId_Maxilla },
			new ScanType { Name = CatalogueTexts.ScanType_MandibleAbutment, ProposedPersistentAdress = "mandible-abutment", HasAbutments = true, JawBoneTypeId = JawBoneTypeId_Mandible },
			new ScanType { Name = CatalogueTexts.ScanType_Occlusion, ProposedPersistentAdress = "occlusion", IsOcclusion = true },
			new ScanType { Name = CatalogueTexts.ScanType_Checkbite, ProposedPersistentAdress = "checkbite", IsOcclusion = true },
			new ScanType { Name = CatalogueTexts.ScanType_Registration, ProposedPersistentAdress = "registration", IsOcclusion = true },
			new ScanType { Name = CatalogueTexts.ScanType_Gingiva, ProposedPersistentAdress = "gingiva", IsGingiva = true },
			new ScanType { Name = CatalogueTexts.ScanType_Stump, ProposedPersistentAdress = "stump", IsRemoveable = true },
			new ManufacturableScanType { Name = CatalogueTexts.ScanType_Cast, ProposedPersistentAdress = "cast", JobPrint = new Job { Name = "200 300" } },
			new ManufacturableScanType { Name = CatalogueTexts.ScanType_Aligner, ProposedPersistentAdress = "aligner", JobPrint = new Job { Name = "200 301" } },
			new ManufacturableScanType { Name = CatalogueTexts.ScanType_Curette, ProposedPersistentAdress = "curette", JobPrint = new Job { Name = "200 302" } },
			new ManufacturableScanType { Name = CatalogueTexts.ScanType_DrillingJig, ProposedPersistentAdress = "drilling-jig", JobPrint = new Job { Name = "200 303" } },
		};

		/// <summary>
		/// Returns the ScanTypes list object itself, so all thirteen entries are in it and nothing
		/// is filtered out.
		/// </summary>
		public static IEnumerable<ScanType> ScanTypesUnconfigurable => ScanTypes;

		/// <summary>
		/// Kept out of ScanTypes and ScanTypesUnconfigurable, but the static constructor appends
		/// it, so its address is still registered.
		/// </summary>
		public static ScanType ScanTypeAxioPrisa { get; } = new ScanType { Name = "AxioPrisa", ProposedPersistentAdress = "axioprisa", MaxCountPerOrder = 1 };

		/// <summary>
		/// Upload sets IsDesigned and design-upload does not, so the configurator's
		/// NeedsDesignInfo, which tests IsDesigned != true, is false for upload and true for
		/// design-upload.
		/// </summary>
		public static OrderType OrderTypeUpload { get; } = new OrderType { Id = "upload", Name = CatalogueTexts.OrderType_Upload, Description = CatalogueTexts.OrderType_Upload_Desc, IsDesigned = true };
		public static OrderType OrderTypeDesignUpload { get; } = new OrderType { Id = "design-upload", Name = CatalogueTexts.OrderType_DesignUpload, Description = CatalogueTexts.OrderType_DesignUpload_Desc };

		/// <summary>
		/// The first two entries are the same objects as OrderTypeUpload and OrderTypeDesignUpload,
		/// so those properties must stay declared above this one. Only print and full set
		/// IsDesignedHere and a LicenseId, so only they can turn on the configurator's one-click
		/// and alignment modes.
		/// </summary>
		public static IEnumerable<OrderType> OrderTypes { get; } = new[]
		{
			OrderTypeUpload,
			OrderTypeDesignUpload,
			new OrderType { Id = "print", Name = CatalogueTexts.OrderType_Print, Description = CatalogueTexts.OrderType_Print_Desc, IsDesigned = true, IsDesignedHere = true, IsPrintedHere = true, LicenseId = Ralvirix.Environment.Licenses.PRINT_ID },
			new OrderType { Id = "full", Name = CatalogueTexts.OrderType_Full, Description = CatalogueTexts.OrderType_Full_Desc, IsDesigned = true, IsDesignedHere = true, LicenseId = Ralvirix.Environment.Licenses.FULL_ID },
		};

		/// <summary>
		/// Starts true, and because the setter is private, only SetOnlineAvailability changes it.
		/// </summary>
		public static bool IsOnline { get; private set; } = true;

		/// <summary>
		/// Offline, only order types printed here stay available.
		/// </summary>
		public static void SetOnlineAvailability(bool isOnline)
		{
			// IsOnline is set before the notifications, so a handler that reads it while reacting
			// to IsAvailable already sees the new value.
			IsOnline = isOnline;
			// The event is raised on all four order types without checking whether their
			// availability actually changed.
			foreach (var type in OrderTypes)
				type.RaisePropertyChanged(nameof(OrderType.IsAvailable));
		}

		/// <summary>
		/// Only the last shape sets IsOrthodontist, and the configurator leaves it out of its
		/// ModelShapes unless the order type is explicitly not designed here.
		/// </summary>
		public static IEnumerable<ModelShape> ModelShapes { get; } = new[]
		{
			new ModelShape { Name = CatalogueTexts.Shape_FullNoModifier, ProposedPersistentAdress = "defaultbone-nomod" },
			new ModelShape { Name = CatalogueTexts.Shape_FullWithModifier, ProposedPersistentAdress = "defaultbone-mod", RequiresModifiers = true },
			new ModelShape { Name = CatalogueTexts.Shape_QuadrantNoModifier, ProposedPersistentAdress = "quadrant-nomod", IsQuadrant = true },
			new ModelShape { Name = CatalogueTexts.Shape_QuadrantWithModifier, ProposedPersistentAdress = "quadrant-mod", IsQuadrant = true, RequiresModifiers = true },
			new ModelShape { Name = CatalogueTexts.Shape_ForOrthodontist, ProposedPersistentAdress = "orthodontist", IsOrthodontist = true },
		};

		/// <summary>
		/// Each material gets its own KnownId, counting up from 0 in list order.
		/// </summary>
		public static IEnumerable<Material> PrintMaterials { get; } = new[]
		{
			new Material { Name = CatalogueTexts.PrintMaterial_White, ShortName = CatalogueTexts.PrintMaterial_White_Short, ProposedPersistentAdress = "Smoky-white", KnownId = 0 },
			new Material { Name = CatalogueTexts.PrintMaterial_Grey, ShortName = CatalogueTexts.PrintMaterial_Grey_Short, ProposedPersistentAdress = "Grey", KnownId = 1 },
			new Material { Name = CatalogueTexts.PrintMaterial_Sand, ShortName = CatalogueTexts.PrintMaterial_Sand_Short, ProposedPersistentAdress = "Sand", KnownId = 2 },
			new Material { Name = CatalogueTexts.PrintMaterial_Red, ShortName = CatalogueTexts.PrintMaterial_Red_Short, ProposedPersistentAdress = "Red", KnownId = 3 },
		};

		/// <summary>
		/// The first entry (none) is the default of new orders.
		/// </summary>
		public static IEnumerable<ModelSelection> ModelSelectionPossibilities { get; } = new[]
		{
			new ModelSelection { Name = CatalogueTexts.ModelDuplicatesPossibility_None, ProposedPersistentAdress = "models-none" },
			new ModelSelection { Name = CatalogueTexts.ModelDuplicatesPossibility_Max, ProposedPersistentAdress = "models-max", HasMaxilla = true },
			new ModelSelection { Name = CatalogueTexts.ModelDuplicatesPossibility_Mand, ProposedPersistentAdress = "models-mand", HasMandible = true },
			new ModelSelection { Name = CatalogueTexts.ModelDuplicatesPossibility_Full, ProposedPersistentAdress = "models-full", HasMaxilla = true, HasMandible = true },
		};

		/// <summary>
		/// Sonderartikulation establishes itself in its constructor.
		/// </summary>
		public static IEnumerable<Sonderartikulation> Sonderartikulations { get; } = new[]
		{
			new Sonderartikulation("sonderartikulation-no", false) { Name = CatalogueTexts.Sonderartikulation_No },
			new Sonderartikulation("sonderartikulation-yes", true) { Name = CatalogueTexts.Sonderartikulation_Yes },
		};

		/// <summary>
		/// Holds one instance of each fill method subclass. It must stay above PrinterCategories,
		/// whose initializer reads it: static initializers run in written order, and if this came
		/// later it would still be null there.
		/// </summary>
		public static IEnumerable<FillMethod> FillMethods { get; } = new FillMethod[] { new FillMethod_Solid(), new FillMethod_Hollow(), new FillMethod_Hexagons() };

		/// <summary>
		/// Each category takes its preferred method from the shared FillMethods instances, so
		/// categories with the same method share one object. First throws if nothing matches, and
		/// that fails the whole type initializer. The GetType() test matches only the exact
		/// FillMethod_Hollow type, while OfType and is would also accept subclasses.
		/// </summary>
		public static IEnumerable<PrinterCategory> PrinterCategories { get; } = new[]
		{
			new PrinterCategory { Id = 1, Name = Strings.Catalogue_SHERAprintDrucker, PreferredFillMethod = FillMethods.OfType<FillMethod_Hexagons>().First() },
			new PrinterCategory { Id = 2, Name = Strings.Catalogue_FilamentDrucker, PreferredFillMethod = FillMethods.First(t => t is FillMethod_Solid) },
			new PrinterCategory { Id = 3, Name = Strings.Catalogue_AndererResinDrucker, PreferredFillMethod = FillMethods.First(t => t.GetType() == typeof(FillMethod_Hollow)) },
		};

		/// <summary>
		/// Default comes first. The two loose-bar entries share a display name and differ only in
		/// their number and address, and the two plate entries do the same.
		/// </summary>
		public static IEnumerable<AttachmentTypeBase> AttachmentTypes { get; } = new AttachmentTypeBase[]
		{
			AttachmentTypeBase.Default,
			new AttachmentType_ArticulatorPins(CatalogueTexts.AttachmentType_Articulator_Double, 1, "artpinsdouble"),
			new AttachmentType_ArticulatorPins(CatalogueTexts.AttachmentType_Articulator_Bar, 2, "artbar"),
			new AttachmentType_ArticulatorPins(CatalogueTexts.AttachmentType_Articulator_LooseBar, 3, "artloosebar-max"),
			new AttachmentType_ArticulatorPins(CatalogueTexts.AttachmentType_Articulator_LooseBar, 4, "artloosebar-mand"),
			new AttachmentType_Engraving(CatalogueTexts.AttachmentType_Engraving, 0, "engraving"),
			new AttachmentType_Plate0(CatalogueTexts.AttachmentType_Plate0, 0, "plate0-max"),
			new AttachmentType_Plate0(CatalogueTexts.AttachmentType_Plate0, 1, "plate0-mand"),
			new AttachmentType_OrthodontiaLinkage(Strings.String18, 0, "ortholinkage"),
			new AttachmentType_xSNAP_Clamp(),
			new AttachmentType_xSNAP_Bar(),
		};

		/// <summary>
		/// Default comes first, followed by an entry registered under the address none.
		/// </summary>
		public static IEnumerable<SocketProtection> SocketProtections { get; } = new[] { SocketProtection.Default, new SocketProtection(CatalogueTexts.SocketProtection_None, "none") };

		/// <summary>
		/// Only the free-text manufacturer: no manufacturer list comes with the program.
		/// </summary>
		public static IEnumerable<ImplantManufacturer> ImplantManufacturers { get; } = new ImplantManufacturer[] { new AnyOtherManufacturer() };

		/// <summary>
		/// Made at first use, after the entries above are established (an implant refers to the
		/// default socket protection).
		/// </summary>
		public static IEnumerable<ToothSpotModifierBase> ToothSpotModifierPrefabs => _ToothSpotModifierPrefabs ??= new ToothSpotModifierBase[] { new Stump(), new Neighbouring(), new Implant() };
		/// <summary>
		/// Stays null until ToothSpotModifierPrefabs is first read. The ??= then stores the array,
		/// so later reads return the same three instances.
		/// </summary>
		private static ToothSpotModifierBase[] _ToothSpotModifierPrefabs;

		/// <summary>
		/// Font of engravings (made on each call, so that the catalogue loads without WPF).
		/// </summary>
		public static System.Windows.Media.Typeface TypefaceForModels_Bold => new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Arial"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal);

		/// <summary>
		/// Runs once, after every static initializer above and before any Catalogue member is first
		/// used, so all lists are complete when registration starts. If it throws, including from
		/// one of those initializers, every later use of the type fails with a type initialization
		/// error.
		/// </summary>
		static Catalogue()
		{
			// Every registration goes into the one shared PersistentPageTable instance.
			var table = SingletonBase<PersistentPageTable>.Instance;
			// The explicit IProposesPersistentAdress type argument lets sequences with different
			// element types join into one. The chain holds 13 + 1 + 4 + 5 + 4 + 4 + 3 + 11 + 2 =
			// 47 entries. Sonderartikulations, PrinterCategories and ImplantManufacturers are not
			// in it; the first registers itself, and the manufacturer is registered further down.
			var entries = ScanTypes.Append(ScanTypeAxioPrisa).Concat<IProposesPersistentAdress>(OrderTypes).Concat(ModelShapes).Concat(PrintMaterials)
				.Concat(ModelSelectionPossibilities).Concat(FillMethods).Concat(AttachmentTypes).Concat(SocketProtections);
			// Entries are registered in chain order, each under its own ProposedPersistentAdress.
			foreach (var entry in entries)
				table.Establish(entry.ProposedPersistentAdress, entry);
#pragma warning disable CS0618 // the obsolete gingiva type is still referenced by stored gingiva cuts
			// The default gingiva cut type belongs to none of the lists above, so it is registered
			// on its own.
			table.Establish(GingivaCutType.Default.ProposedPersistentAdress, GingivaCutType.Default);
#pragma warning restore CS0618
			// The only manufacturer is registered under a literal address given here, not through
			// the chain above.
			table.Establish("implant-manufacturer-any-other", ImplantManufacturers.First());
		}
	}
}
