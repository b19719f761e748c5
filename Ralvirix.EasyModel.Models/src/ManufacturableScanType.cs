/*
 * Adds a settable print Job to ScanType for IManufacturable.
 */
using Ralvirix.Environment.Models;
using System;

namespace Ralvirix.EasyModel.Models
{
	public class ManufacturableScanType : ScanType, IManufacturable
	{
		public Environment.Models.Job JobPrint { get; set; }
	}
}
