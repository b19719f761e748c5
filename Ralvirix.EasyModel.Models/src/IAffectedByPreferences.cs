using System;



namespace Ralvirix.EasyModel.Models
{
  public interface IAffectedByPreferences
  {
    void ConsiderPreferences(Preferences source, RemovableParameterSet bestParameterSet);

    /// <summary>
    /// For Ralvirix parameter sets the forced value is assigned on every call; otherwise the
    /// preference value is assigned once and isConsidered blocks later calls.
    /// </summary>
    public static void ConsiderPreferencesCommon<T>(RemovableParameterSet bestParameterSet, Action<T> assignOp, T forcedRalvirixValue, T preferenceValue, ref bool isConsidered)
    {
      if (bestParameterSet.IsForRalvirix) {
        assignOp(forcedRalvirixValue);
      } else {
        if (isConsidered)
          return;
        assignOp(preferenceValue);
        isConsidered = true;
      }
    } // ConsiderPreferencesCommon
  } // (IAffectedByPreferences)
}
