using prirotra.DotNet;
using prirotra.HelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using SharpDX;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// Articulator pin of 5 mm diameter: a cylinder standing Height below the bottom of its jaw bone's
  /// base and reaching a little into it, so the union with the base is solid.
  /// </summary>
  public class Pin : AttachmentHolderBase {
    public Pin() {
      Radius = 2.5f;
    }

    protected override PhysicalGeometry GeneratePhysical() {
      var mesh = GeometryOperationHelpers.GenerateAt2Cylinder(Height + Constants.OVERSHOOT_USER_PLACED, Radius);
      mesh.Transform(Matrix.Translation(0, -BottomHeight - Height, 0).ToDoubleArray());
      return new PhysicalGeometry(mesh);
    }
  }
}
