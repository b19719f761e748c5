using System.Collections.Generic;
using System.Linq;
using prirotra.DotNet;
using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// The billable jobs of an order, named by their article numbers, and their grouping into the
	/// lines of the sales order.
	/// </summary>
	public static class OrderJobOperations
	{
		/// <summary>
		/// Files of a manufacturable scan type are printed as they are. For configurable orders the
		/// staff design (when the design is left to them) and print (unless printed here) each model
		/// that has a scan: one per jaw, or one per quadrant for quadrant shapes, with the
		/// manufacturable parts of its notation and the requested duplicates.
		/// </summary>
		public static IEnumerable<Job> DetermineJobs(OrderMinimum order)
		{
			foreach (var scan in order.CoreFiles.CastSelect<Scan>())
				if ((scan.Type as IManufacturable)?.JobPrint is { } job)
					yield return job;

			if (!(order is OrderConfigurable o) || o.Type == null)
				yield break;

			var full = o.PrintModelShape?.IsQuadrant != true;
			var holders = (full ? o.EditJaw.Bones.Cast<TeethHolderBase>() : o.EditJaw.Quadrants).Where(t => t.IsEnabled).ToArray();

			if (!o.Type.IsDesigned)
				foreach (var holder in holders)
					yield return holder.JobDesign;

			if (!o.Type.IsPrintedHere)
			{
				for (var i = 0; i < holders.Length; i++)
				{
					var holder = holders[i];
					holder.IsFirst = i == 0;
					holder.IsDuplicate = false;
					yield return TeethHolderBase.DeterminePrintJob(holder, full);
					foreach (var part in holder.ActiveModifiers<ToothSpotModifierBase>().CastSelect<IManufacturable>())
						if (part.JobPrint != null)
							yield return part.JobPrint;

					// A duplicate is printed from the additional scan of its jaw if there is one.
					var duplicates = o.ModelDuplicateInfo;
					if (holder.JawBoneTypeId == Catalogue.JawBoneTypeId_Maxilla ? duplicates?.HasMaxilla == true : duplicates?.HasMandible == true)
					{
						holder.IsDuplicate = true;
						holder.IsOverridden = o.AdditionalFilesAsList[holder.JawBoneTypeId] != null;
						yield return TeethHolderBase.DeterminePrintJob(holder, full);
						holder.IsDuplicate = false;
					}
				}
			}

			if (o.Sonderartikulation?.TheJob is { } extra)
				yield return extra;
		}

		/// <summary>
		/// One group per article number, in the order of first appearance.
		/// </summary>
		public static IEnumerable<JobGroup> GroupJobs(IEnumerable<Job> jobs)
		{
			return jobs.GroupBy(t => t.Name).Select(t => new JobGroup(t.Key, t)).ToArray();
		}
	}
}
