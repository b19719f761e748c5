/*
 * Defines a copyable orthodontic design order that forces model shape, model material and stump
 * material, requires a technician and limits scans to jaw-bone and occlusion types. The
 * constructor picks the shape and material by catalogue address and logs, rather than throws, if
 * either is absent. Licence checks decide which order types and attachments are offered, and each
 * edited jaw bone is marked orthodontic after construction or deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Models
{
	[DataContract]
	public class OrderDesignOrthodontia : OrderPrintCreatable
	{
		/// <summary>
		/// Gets a value indicating whether this order can be copied by the user.
		/// </summary>
		public override bool IsCopyableForUser => true;

		public override bool IsModelPlateRequestAvailable => false;

		public override IEnumerable<ScanType> SupportedScanTypes
			=> base.SupportedScanTypes.Where(t => t.IsJawBone || t.IsOcclusion);

		public override bool IsForcingStumpMaterial => true;

		public override bool IsForcingModelMaterial => true;

		public override bool IsForcingModelShape => true;

		/// <summary>
		/// False while Type is null; the Type change handler below re-raises this property so bound
		/// views refresh.
		/// </summary>
		public override bool IsPrinterSelectionEnabled => Type?.IsPrintedHere ?? false;

		public override bool IsTechnicianRequired => true;

		/// <summary>
		/// subset of order types that this order is applicable for
		/// </summary>
		public override IEnumerable<OrderType> AvailableTypes
		{ 
			get
			{
				// First add the upload order type
				yield return Catalogue.OrderTypeDesignUpload;

				// Without both licences only the upload type is offered.
				if (WupiCached.CheckLicense(3)
					&& WupiCached.CheckLicense(1))
				{
					// Add all order types, that are designed here
					foreach (var type in Catalogue.OrderTypes.Where(t => t.IsDesignedHere))
					{
						yield return type;
					}
				}
			}
		}

		public OrderDesignOrthodontia()
		{
			try
			{
				// First throws when no shape has this address; the catch lets construction go on
				// without setting the shape here.
				PrintModelShape = Catalogue.ModelShapes.First(t => t.ProposedPersistentAdress == "defaultbone-nomod");
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.TraceError("can't set forced model shape");
				e.TraceErrorException(false);
			}

			// ensure that the ortho material is selected
			try
			{
				MaterialModel = Catalogue.PrintMaterials.First(t => t.ProposedPersistentAdress == "Smoky-white");
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.TraceError("can't set forced model material");
				e.TraceErrorException(false);
			}
		}

		protected override void OnDeserializedOrConstructed()
		{
			base.OnDeserializedOrConstructed();

			// Runs on every construction and deserialization, so bones loaded from storage are
			// flagged too.
			foreach (var pJaw in EditJaw.Bones)
			{
				pJaw.IsOrtho = true;
			}
		}

		public override IEnumerable<AttachmentTypeBase> SupportedAttachmentTypes
		{
			get
			{
				return Catalogue.AttachmentTypes.Where(t =>
				{
					// Only the articulator pin variant with id 0 is offered, plate attachments
					// never are, and xSNAP bases depend on a licence.
					if (t is AttachmentType_ArticulatorPins)
					{
						if (t.VariantId == 0) return true;
						return false;
					}
					else if (t is AttachmentType_Plate0)
					{
						return false;
					}
					else if(t is AttachmentType_xSNAP_Base)
                    {
						return WupiCached.CheckLicense(6);
                    } 
					else return true;
				});
			}
		}

		protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == nameof(Type))
			{
				RaisePropertyChanged(nameof(IsPrinterSelectionEnabled));
			}
		}
	}
}
