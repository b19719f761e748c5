/*
 * Defines an order whose type is fixed to the first catalogue type designed here. It accepts
 * jaw-bone scans plus the AxioPrisa scan type, offers only engraving attachments, and forbids
 * socket floor holes. Until all files are aligned, its file check demands exactly one AxioPrisa
 * scan before handing over to the base checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvirix.Models;

namespace Ralvirix.EasyModel.Models
{
	public class OrderDesignAxioPrisa : OrderPrintCreatable
	{
		public override IEnumerable<AttachmentTypeBase> SupportedAttachmentTypes
		{
			get
			{
				return Catalogue.AttachmentTypes.Where(t => t is AttachmentType_Engraving);
			}
		}

		public override bool IsTypeConfigurable => false;

		public OrderDesignAxioPrisa()
		{
			// various configuration (no user input)
			Type = Catalogue.OrderTypes.FirstOrDefault(t => t.IsDesignedHere);
			DesignOutputGeometriesTotalPoses = true;

			// manufacturing settings
			TheManufacturingSettings.AreSocketFloorHolesForbidden = true;
		}

		public override bool DesignOutputGeometriesToScan => true;
		public override IEnumerable<ScanType> SupportedScanTypes
		{
			get
			{
				foreach (ScanType pType in Catalogue.ScanTypes.Where(t => t.IsJawBone)) yield return pType;
				yield return Catalogue.ScanTypeAxioPrisa;
			}
		}

		protected override string DetermineFilesContentError()
		{
			if (!AreAllFilesAligned)
			{
				// exactly one axio prisa scan is allowed
				if (CoreFiles.Count(t => (t as Scan)?.Type == Catalogue.ScanTypeAxioPrisa) != 1)
					return "*";
			}
			// Reached only when files are aligned or exactly one AxioPrisa scan exists, so two
			// such scans return the local error and skip the base checks.
			return base.DetermineFilesContentError();
		}

		/// <summary>
		/// True when either jaw count is zero or below, e.g. one maxilla and no mandible.
		/// </summary>
		public override bool HasTooLittleJaws => CoreMaxillaCount <= 0 || CoreMandibleCount <= 0;
	}
}
