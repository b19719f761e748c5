using prirotra.Mesh.Sharp;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// What a removable die is made of: the printable die (lid and stump body) and the analogue that
  /// is subtracted from the jaw.
  /// </summary>
  public record RemovableComponents(PhysicalGeometry Physical, MeshHandle Analogue);
}
