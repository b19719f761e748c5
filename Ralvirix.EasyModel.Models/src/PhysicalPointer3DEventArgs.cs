namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// A 3-D pointer event aimed at a physical object (IWantPhysicalPointer3DEvent). Nothing sends
  /// it yet and no receiver reads a member of it, so it carries none.
  /// </summary>
  public class PhysicalPointer3DEventArgs {
  }
}
