/*
 * CheckLicense returns false for any id; the cache maps integer ids to boolean results.
 */
using System.Collections.Concurrent;

namespace Ralvirix.EasyModel.Models
{
  public static class WupiCached
  {
    public static bool CheckLicense(int id)
    {
      return false;
    }


    private static ConcurrentDictionary<int, bool> _HasLicenseCache = new ConcurrentDictionary<int, bool>();
  } // (class WupiCached)
}
