using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// Half of a jaw bone with its seven tooth spots. The quadrant is named "1" to "4" by its bone,
  /// and its spots follow as "11" to "17" etc., so each spot knows its jaw from its name.
  /// </summary>
  [DataContract]
  public class Quadrant : TeethHolderBase {
    [DataMember(Name = "tooth-spots")]
    public List<ToothSpot> ToothSpots { get; private set; } = new List<ToothSpot>();

    public Quadrant() {
      for (int i = 0; i < 7; i++)
        ToothSpots.Add(new ToothSpot());
    }

    /// <summary>The stored spots replace the seven made by the constructor.</summary>
    [OnDeserializing]
    private void Quadrant_OnDeserializing(StreamingContext context) => ToothSpots.Clear();

    public override int _CountGingivas() => ToothSpots.Count(t => t.CutGingiva);

    public override IEnumerable<T> _Modifiers<T>() => ToothSpots.Select(t => t.Modifier).OfType<T>();

    protected override void OnPropertyChanged(PropertyChangedEventArgs args) {
      base.OnPropertyChanged(args);
      if (args.PropertyName == nameof(Name))
        for (int i = 0; i < ToothSpots.Count; i++)
          ToothSpots[i].Name = Name + (i + 1);
    }
  }
}
