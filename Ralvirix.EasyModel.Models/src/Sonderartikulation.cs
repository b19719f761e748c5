/*
 * A named option that registers itself in the persistent page table under the given address when
 * it is constructed. It also carries a flag for info support and an optional job.
 */
using prirotra.DotNet;
using Ralvirix.Environment.Models;
using System.Runtime.Serialization;

#nullable enable

namespace Ralvirix.EasyModel.Models
{
  [DataContract]
  public class Sonderartikulation : NamedBase
  {
    public Sonderartikulation(string adress, bool canHaveInfo)
    {
      CanHaveInfo = canHaveInfo;
      SingletonBase<PersistentPageTable>.Instance.Establish(adress, this);
    }

    public bool CanHaveInfo { get; }

    public Job? TheJob
    {
      get;
      set;
    }

  } // (class Sonderartikulation)
} // (namespace)
