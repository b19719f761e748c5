using System.Globalization;
using System.Windows;
using System.Windows.Media;
using g3;
using HelixToolkit.SharpDX.Core;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Environment.G3Extensions;
using Vector3 = SharpDX.Vector3;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// The ID plate printed with an order's parts: a small plate in the xy plane (top face at z = 0)
  /// with the order's ID engraved into its top, built on first read and again after the text
  /// changes.
  /// </summary>
  public class PhysicalId {
    private const double FONT_SIZE = 4, MARGIN = 1, THICKNESS = 1.5, DEPTH = 0.5;
    private string _Text = "";

    public PhysicalId() {
      PlateWithTextMesh = new LazyCache<MeshHandle>(cancel => Generate(_Text));
    }

    public string Text {
      get => _Text;
      set {
        if (_Text == (value ?? ""))
          return;
        _Text = value ?? "";
        Invalidate();
      }
    }

    public LazyCache<MeshHandle> PlateWithTextMesh { get; }

    public void Invalidate() => PlateWithTextMesh.Invalidate();

    private static MeshHandle Generate(string text) {
      var formatted = new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
        Catalogue.TypefaceForModels_Bold, FONT_SIZE, Brushes.Black, 1);
      double width = formatted.WidthIncludingTrailingWhitespace + 2 * MARGIN, height = FONT_SIZE + 2 * MARGIN;
      var builder = new MeshBuilder(false, false, false);
      builder.AddBox(new Vector3((float)width / 2, (float)height / 2, (float)-THICKNESS / 2), width, height, THICKNESS);
      var plate = builder.ToMeshGeometry3D().ToPrirotra();
      plate.DeleteExactDuplicateVertices();

      // The letters, read from +z, are lifted above the top face and extruded down to the
      // engraving depth, then cut out of the plate.
      var letters = formatted.ToG3(0.05, v => new Vector2d(MARGIN + v.x, MARGIN + FONT_SIZE - v.y));
      if (letters.VertexCount == 0)
        return plate;
      MeshTransforms.Translate(letters, new Vector3d(0, 0, 1));
      new MeshExtrudeMesh(letters) { ExtrudedPositionF = (vertex, normal, index) => vertex - Vector3d.AxisZ * (1 + DEPTH) }.Extrude();
      return BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
        new BooleanOperations.Parameters(plate, Constants.IDENTITY_ARRAY, letters.ToPrirotra(), Constants.IDENTITY_ARRAY, Constants.ERROR_TOLERANCE_GAP));
    }
  }
}
