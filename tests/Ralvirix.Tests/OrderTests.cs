/*
 * Covers order identity and validation: random and unique ids, file rules and remark cleaning for
 * minimum orders, grouping jobs by article number, the validation keys of a configurable order,
 * and a JSON round trip that must resolve catalogue references to the same instances.
 * WpfFactAttribute guards the tests whose path reaches WPF types. OrderWithStumpAndImplant builds
 * the shared fixture, a maxilla-only design upload with a stump and an implant, as a new order for
 * each test that calls it.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using prirotra.DotNet;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Models;
using Ralvirix.Models;
using Xunit;

namespace Ralvirix.Tests
{
	/// <summary>
	/// Runs only where WPF loads (Windows); the reason names the WPF type on the tested path
	/// (by default the ridge curve that the jaw of a configurable order holds).
	/// </summary>
	public sealed class WpfFactAttribute : FactAttribute
	{
		/// <summary>
		/// Skip is set in the constructor, so off Windows xUnit reports the test as skipped with
		/// the given reason instead of running it.
		/// </summary>
		public WpfFactAttribute(string reason = "the jaw bones of configurable orders need WPF (JawRidge)")
		{
			if (!OperatingSystem.IsWindows())
				Skip = reason;
		}
	}

	public class OrderTests
	{
		[Fact]
		public void RandomIdsHaveFiveSafeCharactersAndTheUniqueIdIsStableAndFileSafe()
		{
			// Five of 31 allowed characters (I, L, O, 0 and 1 left out) are drawn per id, giving
			// about 28.6 million combinations. The check allows up to nine repeats among 200
			// draws, so a chance collision does not fail it.
			var ids = Enumerable.Range(0, 200).Select(t => OrderBase.GenerateRandomId(5)).ToArray();
			Assert.All(ids, t => Assert.Matches("^[A-HJKMNP-Z2-9]{5}$", t));
			Assert.True(ids.Distinct().Count() > 190);

			var order = new OrderMinimum { CreationTime = new DateTime(2024, 10, 15, 9, 30, 0), DayUniqueId = "0412342", SerialNumber = "007", FixedRandomId = "AB2C4" };
			order.Creator = new Customer { Number = "12345" };
			order.ForPatient.FullName = "Erika Muster/Test";
			// The expected number reads as the creation time's two-digit year, month and day,
			// followed by DayUniqueId and SerialNumber. FixedUniqueId appends the random id.
			// ExchangeId puts the customer number in front and the patient name at the end, and
			// the patient name is also the order's Name.
			Assert.Equal("2410150412342007", order.FixedUniqueIdOnlyNumbers);
			Assert.Equal("2410150412342007-AB2C4", order.FixedUniqueId);
			Assert.Equal("12345-2410150412342007-AB2C4 Erika Muster/Test", order.ExchangeId);
			Assert.Equal("Erika Muster/Test", order.Name);
		}

		[Fact]
		public void MinimumOrderNeedsTypedFilesWithinTheirLimitAndCleansRemarks()
		{
			var order = new OrderMinimum();
			var maxilla = Catalogue.ScanTypes[Catalogue.JawBoneTypeId_Maxilla];
			// With no files, Files reports an error and FilesContent reports none. Adding a file
			// without a type swaps the two, and giving that file a type clears every error.
			order.StartValidation();
			Assert.NotNull(order[nameof(OrderMinimum.Files)]);
			Assert.Null(order[nameof(OrderMinimum.FilesContent)]);

			order.Files.Add(new Scan("upper.stl"));
			Assert.Null(order[nameof(OrderMinimum.Files)]);
			Assert.NotNull(order[nameof(OrderMinimum.FilesContent)]);
			((Scan)order.Files[0]).Type = maxilla;
			Assert.Null(order.Error);

			// A second maxilla scan exceeds that type's count limit. Setting Overrides on the
			// extra file lifts the error.
			order.Files.Add(new Scan("upper-2.stl") { Type = maxilla });
			Assert.Equal(maxilla.MaxCountExceededError, order[nameof(OrderMinimum.FilesContent)]);
			((Scan)order.Files[1]).Overrides = true;
			Assert.Null(order.Error);

			order.Remarks = "Bitte\u200B eilig\uE000" + new string('x', 20000);
			// The zero-width space and the private-use character are removed, and the text is cut
			// to 9998 characters.
			Assert.Equal(9998, order.Remarks.Length);
			Assert.StartsWith("Bitte eiligx", order.Remarks);
		}

		[Fact]
		public void JobsOfManufacturableFilesAreGroupedByArticleNumber()
		{
			var splint = new ManufacturableScanType { Name = "Splint", ProposedPersistentAdress = "test-splint", JobPrint = new Job { Name = "200 900" } };
			// The custom scan type is registered in the shared PersistentPageTable under its
			// address before any file uses it.
			SingletonBase<PersistentPageTable>.Instance.Establish(splint.ProposedPersistentAdress, splint);
			var order = new OrderMinimum();
			order.Files.Add(new Scan("a.stl") { Type = splint });
			order.Files.Add(new Scan("b.stl") { Type = splint });
			order.Files.Add(new Scan("c.stl") { Type = Catalogue.ScanTypes[0] });

			// Both splint scans share article number "200 900" and form one group of 2. The
			// catalogue's first scan type adds no group.
			var group = Assert.Single(order.JobGroups);
			Assert.Equal(("200 900", 2), (group.Name, group.Count));
		}

		private static OrderDesignDefault OrderWithStumpAndImplant()
		{
			// Picks a model shape that needs modifiers and is not a quadrant, and a duplicate for
			// the maxilla only.
			var order = new OrderDesignDefault { FixedRandomId = "AB2C4", Type = Catalogue.OrderTypeDesignUpload, MaterialModel = Catalogue.PrintMaterials.First() };
			order.PrintModelShape = Catalogue.ModelShapes.First(t => t.RequiresModifiers && !t.IsQuadrant);
			order.ModelDuplicateInfo = Catalogue.ModelSelectionPossibilities.First(t => t.HasMaxilla && !t.HasMandible);
			order.ForPatient.FullName = "Max Muster";
			order.Files.Add(new Scan("upper.stl") { Type = Catalogue.ScanTypes[Catalogue.JawBoneTypeId_Maxilla] });
			var spots = order.EditJaw.Bones[0].Quadrants[0].ToothSpots;
			// Both modifiers are clones of catalogue prefabs. The stump goes on the first tooth
			// spot and the implant, with a manufacturer and a custom system description, on the
			// third.
			order.EditJaw.AddToothSpotModifier(Catalogue.ToothSpotModifierPrefabs.OfType<Stump>().First().Clone(), spots[0]);
			var implant = (Implant)Catalogue.ToothSpotModifierPrefabs.OfType<Implant>().First().Clone();
			implant.Manufacturer = Catalogue.ImplantManufacturers.First();
			implant.CustomSystemDescription = "Screw 4.1";
			order.EditJaw.AddToothSpotModifier(implant, spots[2]);
			return order;
		}

		[WpfFact]
		public void ConfigurableOrderReportsTheValidationKeysOfTheFeedback()
		{
			var order = OrderWithStumpAndImplant();
			var implant = order.EditJaw.ToothSpotModifier.OfType<Implant>().Single();
			// Once a stump material is set, the fixture validates without error.
			order.MaterialStump = Catalogue.PrintMaterials.First();
			order.StartValidation();
			Assert.Null(order.Error);

			implant.Manufacturer = null;
			order.Files.Add(new Scan("die.stl") { Type = Catalogue.ScanTypes.First(t => t.IsRemoveable) });
			// A missing manufacturer is reported under EditJaw as "implant". One die file matches
			// the one stump in the notation, while a second die file gives "stump-count-notation".
			Assert.Equal("implant", order["EditJaw"]);
			Assert.Null(order["StumpCountsMustMatch"]);
			order.Files.Add(new Scan("die-2.stl") { Type = Catalogue.ScanTypes.First(t => t.IsRemoveable) });
			Assert.Equal("stump-count-notation", order["StumpCountsMustMatch"]);
			// Index 2 is removed before index 1, so the second removal still hits the first die.
			// An order of the upload type with a stump and no die file reports
			// "stump-count-files".
			order.Files.RemoveAt(2);
			order.Files.RemoveAt(1);
			order.Type = Catalogue.OrderTypeUpload;
			Assert.Equal("stump-count-files", order["StumpCountsMustMatch"]);

			order.Type = Catalogue.OrderTypes.First(t => t.IsDesignedHere);
			order.Files.Add(new Scan("die.stl") { Type = Catalogue.ScanTypes.First(t => t.IsRemoveable) });
			order.Files.Add(new Scan("gum.stl") { Type = Catalogue.ScanTypes.First(t => t.IsGingiva) });
			// For a type designed here the counts match again, but StumpFilesCount and
			// HasGingivaFiles still report errors.
			Assert.Null(order["StumpCountsMustMatch"]);
			Assert.NotNull(order["StumpFilesCount"]);
			Assert.NotNull(order["HasGingivaFiles"]);

			var ortho = new OrderDesignOrthodontia();
			ortho.Attachments.Add(Catalogue.AttachmentTypes.OfType<AttachmentType_Plate0>().First().Instantiate());
			ortho.ValidateOnce();
			// A plate attachment on its own makes the orthodontic order report "plate" under
			// Attachments.
			Assert.Equal("plate", ortho["Attachments"]);
		}

		[WpfFact]
		public void OrderWithStumpAndImplantReadsBackWithItsCatalogueReferences()
		{
			var order = OrderWithStumpAndImplant();
			var settings = prirotra.NewtonsoftJson.Settings.Create(new DefaultSerializationBinder());
			// The order is written against OrderBase and read back as OrderBase, so IsType then
			// requires the concrete OrderDesignDefault to come back.
			var json = JsonConvert.SerializeObject(order, typeof(OrderBase), settings);

			var read = Assert.IsType<OrderDesignDefault>(JsonConvert.DeserializeObject<OrderBase>(json, settings));
			Assert.Equal((order.FixedUniqueId, order.Name, order.ForPatient.FullName), (read.FixedUniqueId, read.Name, read.ForPatient.FullName));
			// These use Same rather than Equal: type, materials, shape, duplicate info, scan type
			// and manufacturer must come back as the very catalogue instances.
			Assert.Same(order.Type, read.Type);
			Assert.Same(order.MaterialModel, read.MaterialModel);
			Assert.Same(order.PrintModelShape, read.PrintModelShape);
			Assert.Same(order.ModelDuplicateInfo, read.ModelDuplicateInfo);
			Assert.Same(Catalogue.ScanTypes[0], ((Scan)Assert.Single(read.Files)).Type);
			// Only the upper bone is enabled, matching the maxilla-only duplicate info.
			Assert.Equal(new[] { true, false }, read.EditJaw.Bones.Select(t => t.IsEnabled));

			var spots = read.EditJaw.Bones[0].Quadrants[0].ToothSpots;
			Assert.IsType<Stump>(spots[0].Modifier);
			var implant = Assert.IsType<Implant>(spots[2].Modifier);
			Assert.Equal(2, read.EditJaw.ToothSpotModifier.Count);
			Assert.Same(Catalogue.ImplantManufacturers.First(), implant.Manufacturer);
			Assert.Same(SocketProtection.Default, implant.TheSocketProtection);
			Assert.Equal("Screw 4.1", implant.CustomSystemDescription);
			// The implant's back-references point to the order that was read, not to the original.
			Assert.Same(read, implant.InOrder);
			Assert.Same(read, implant.Materials);
		}

		[WpfFact]
		public void JobsOfAnOrderAreGroupedIntoItsArticleNumbers()
		{
			var order = OrderWithStumpAndImplant();
			var spots = order.EditJaw.Bones[0].Quadrants[0].ToothSpots;
			// With this second stump on the second spot, the group of dies below expects a count
			// of 2, one per stump.
			order.EditJaw.AddToothSpotModifier(new Stump(), spots[1]);

			var groups = order.JobGroups.Select(t => (t.Name, t.Count)).ToArray();
			// design, the first model with an implant, its dies and implant, and the duplicate
			Assert.Equal(new[] { ("200 200", 1), ("200 203", 1), ("200 004", 2), ("200 206", 1), ("200 211", 1) }, groups);
		}
	}
}
