namespace Ralvirix.Models {
  /// <summary>
  /// Licence ids of shape kinds for WupiCached.CheckLicense (as Ralvirix.Environment.Licenses).
  /// </summary>
  public static class ShapeTypeId {
    public const int SNAP = Ralvirix.Environment.Licenses.XSNAP_ID;
  }
}
