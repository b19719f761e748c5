/*
 * Stores keyed object snapshots in a list and returns them cast to a requested type. Keys are not
 * checked for uniqueness, and Get uses the first entry whose key matches.
 */
using prirotra.DotNet;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class SnapshotBundle
  {
    [DataContract]
    public class Entry
    {
      [DataMember(Name = "key")]
      public string Key;
      [DataMember(Name = "instance")]
      public object Instance;
    } // (class Entry)

    [DataMember(Name = "entries")]
    protected ICollection<Entry> _Entries = new List<Entry>();

    public void Add<T>(string pKey, T pInstance)
    {
      _Entries.Add(new Entry() { Key = pKey, Instance = pInstance! });
    } // (Add)


    /// <summary>
    /// A null instance returns default without a type check. A type mismatch or a missing key goes
    /// through ErrorHandling.Require, and default is returned if that call does not throw.
    /// </summary>
    public T Get<T>(string pKey)
    {
      foreach (var e in _Entries)
        if (e.Key == pKey) {
          if (e.Instance == null)
            return default!;
          ErrorHandling.Require(e.Instance is T, $"entry instance type matches");
          return (T)e.Instance;
        }
      ErrorHandling.Require(false, "entry with key " + pKey + " found");
      return default!;
    } // (Get)
  } // (class SnapshotBundle)
}
