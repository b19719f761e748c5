using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// Plain stand-in: the tooth segmentation by the MeshSegNet neural network, whose model is not
  /// here. It finds no seams: each of the 14 tooth locations gets null, which JawBone.SetAllSeams
  /// skips, so margins are drawn by hand or imported.
  /// </summary>
  public static class MeshSegNetExtensions {
    public static SurfaceSeam[] SegmentAllUsingMeshSegNet(this MeshHandle scan, SharpDX.Matrix baseToScan, int jawBoneTypeId, int[] needsPushOut)
      => new SurfaceSeam[14];
  }
}
