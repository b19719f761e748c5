/*
 * Stores one double for each pairing of model material and stump material in a nine-entry flat
 * list, indexed as model id times three plus stump id. PrepareValues trims or pads the list to
 * nine entries after construction and after deserialization, so the indexed writes in
 * SetValuesFromTable and the reads in Value stay in range. Value looks up the entry for a
 * materials source's two known ids and falls back to the model 0, stump 1 entry when the lookup
 * throws.
 */
using prirotra.DotNet;
using Ralvirix.Environment.Models;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;



namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class MaterialDependentParameterTable : NamedBase
  {
    public static int ValuesTargetCount => 9;

    /// <summary>
    /// Row-major 3x3 mapping; for example model 2, stump 1 gives 2 * 3 + 1 = 7, and
    /// ValueIndexToMaterialIds(7) gives back (2, 1).
    /// </summary>
    protected static int MaterialIdsToValueIndex(int modelMatId, int stumpMatId) => modelMatId * 3 + stumpMatId;

    protected static (int modelMatId, int stumpMatId) ValueIndexToMaterialIds(int valueIndex) => (valueIndex / 3, valueIndex % 3);

    protected void PrepareValues()
    {
      var target = ValuesTargetCount;
      // Removing from the front keeps the last nine values when a loaded list is too long, and
      // missing entries are padded with zero.
      while (Values.Count > target)
        Values.RemoveAt(0);
      while (Values.Count < target)
        Values.Add(0);
    }

    [DataMember(Name = "values-v0")]
    public ObservableCollection<double> Values { get; } = new ObservableCollection<double>();

    public MaterialDependentParameterTable()
    {
      PrepareValues();
    }

    [OnDeserialized]
    private void MaterialDependentParameterTable_OnDeserialized(StreamingContext streamingContext)
    {
      PrepareValues();
    }

    public MaterialDependentParameterTable(double[] values)
    {
      PrepareValues();
      SetValuesFromTable(values);
    }

    public void SetValuesFromTable(double[] values)
    {
      // The input table uses a different order than Values, with the three same-material pairs
      // first and the mixed pairs after. For example values[3] lands at index 3 (model 1, stump 0)
      // and values[8] at index 1 (model 0, stump 1).
      Preconditions.Require(values.Length >= ValuesTargetCount,
                            $"enough values provided");
      // modelMat, stumpMat
      Values[MaterialIdsToValueIndex(0, 0)] = values[0];
      Values[MaterialIdsToValueIndex(1, 1)] = values[1];
      Values[MaterialIdsToValueIndex(2, 2)] = values[2];
      Values[MaterialIdsToValueIndex(1, 0)] = values[3];
      Values[MaterialIdsToValueIndex(2, 0)] = values[4];
      Values[MaterialIdsToValueIndex(0, 2)] = values[5];
      Values[MaterialIdsToValueIndex(2, 1)] = values[6];
      Values[MaterialIdsToValueIndex(1, 2)] = values[7];
      Values[MaterialIdsToValueIndex(0, 1)] = values[8];
    } // (SetValuesFromTable)

    public double Value(IHasDentalModelMaterials materialsSource)
    {
      try {
        var modelMatId = materialsSource.MaterialModel.KnownId;
        var stumpMatId = materialsSource.MaterialStump.KnownId;
        return Values[MaterialIdsToValueIndex(modelMatId, stumpMatId)];
      } catch (Exception e) {
        // An id outside the table makes the collection indexer throw, and a null source or
        // material throws on member access. Both are reported, and the model 0, stump 1 entry at
        // index 1 is returned instead.
        ErrorHandling.DealMessageError(e);
      }
      return Values[MaterialIdsToValueIndex(0, 1)];
    }
  } // (class MaterialDependentParameterTable)
}
