/*
 * A stump modifier for a tooth spot that takes its name from the catalogue texts and marks its
 * surface seam as needing push-out. Reset applies the parameter set's upper spacing for this
 * stump's materials when free parameters are included. The print job is always the shared static
 * default job.
 */
using Ralvirix.EasyModel.Models.Data;
using Ralvirix.Environment.Models;
using Ralvirix.Models.Data;
using prirotra.DotNet;

#nullable enable

namespace Ralvirix.EasyModel.Models
{
  using System;

  public class Stump : RemovableBase, IManufacturable
  {
    public override void Reset(RemovableParameterSet? parameterSet, bool includingFreeParameters)
    {
      base.Reset(parameterSet, includingFreeParameters);

      // A null parameter set leaves only the base reset in effect.
      if (parameterSet == null)
        return;

      if (includingFreeParameters)
        SpacingUpper = parameterSet.ValueSpacingUpper(Materials);
    }

    public Stump()
    {
      Name = CatalogueTexts.ToothSpotModifier_Stump;
      StumpInit();
    }


    protected Stump(Stump pOriginal) : base(pOriginal)
    {
      Name = pOriginal.Name;
      StumpInit();
    }


    /// <summary>
    /// A failure while setting the seam flag is traced and not rethrown, so construction continues.
    /// </summary>
    protected void StumpInit()
    {
      try {
        TheSurfaceSeam.NeedsPushOut = 1;
      } catch (Exception ex) {
        ex.TraceErrorException();
      }
    }


    public override ToothSpotModifierBase Clone()
    {
      return new Stump(this);
    }

    public static Job StaticJobDefault { get; } = new Job() { Name = "200 004" };
    /// <summary>
    /// Returns the same static Job instance on every call.
    /// </summary>
    public Job? JobPrint => StaticJobDefault;
  }
}
