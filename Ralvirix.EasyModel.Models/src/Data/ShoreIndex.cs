namespace Ralvirix.EasyModel.Models.Data.Lookup {
  /// <summary>
  /// Hardness class of a print material, equal to the material's KnownId.
  /// </summary>
  public enum ShoreIndex {
    S30 = 0,
    S40 = 1,
    S50 = 2
  }
}
