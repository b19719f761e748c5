using HelixToolkit.SharpDX.Core;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;

namespace Ralvirix.EasyModel.Models {
  /// <summary>
  /// One mesh in two forms kept in step: the Helix mesh for the viewport and hit tests, and the
  /// native mesh (the source) for the mesh kernel. The form not given is built on first read; the
  /// Sync methods copy an edit made on one form into the other.
  /// </summary>
  public class PhysicalGeometry : IPhysicalObjectRepresentation {
    private readonly object _Lock = new();
    private MeshGeometry3D _Geometry;
    private MeshHandle _At2Mesh;
    private GraphHandle _At2MeshGraph;
    private bool _IsSurfaceSearchOptimized;

    public PhysicalGeometry(MeshGeometry3D geometry) { _Geometry = geometry; }

    public PhysicalGeometry(MeshHandle mesh) { _At2Mesh = mesh; }

    public MeshGeometry3D Geometry { get { lock (_Lock) return _Geometry ??= _At2Mesh.ToHelixSharpDx(); } }

    public MeshHandle At2Mesh { get { lock (_Lock) return _At2Mesh ??= _Geometry.ToPrirotra(); } }

    /// <summary>
    /// Surface graph of the native mesh for path searches; kept for the next search only while
    /// IsSurfaceSearchOptimized is set.
    /// </summary>
    public GraphHandle At2MeshGraph {
      get {
        lock (_Lock) {
          var graph = _At2MeshGraph ?? At2Mesh.CreateTriangleGraph();
          if (_IsSurfaceSearchOptimized) _At2MeshGraph = graph;
          return graph;
        }
      }
    }

    public bool IsSurfaceSearchOptimized {
      get => _IsSurfaceSearchOptimized;
      set { lock (_Lock) { _IsSurfaceSearchOptimized = value; if (!value) _At2MeshGraph = null; } }
    }

    /// <summary>The native mesh was moved in place (same vertices and triangles): the Helix mesh follows.</summary>
    public void SyncFromSource_Positions() => SyncFromSource(false);

    /// <summary>The native mesh was edited in place: the Helix mesh takes its vertices and triangles.</summary>
    public void SyncFromSource_PositionsAndTriangles() => SyncFromSource(true);

    private void SyncFromSource(bool triangles) {
      lock (_Lock) {
        if (_Geometry == null || _At2Mesh == null) return;
        var source = _At2Mesh.ToHelixSharpDx();
        if (triangles) _Geometry.Indices = source.Indices;
        _Geometry.Normals = source.Normals;
        _Geometry.Positions = source.Positions;
      }
    }

    /// <summary>The Helix mesh was edited: the native mesh is rebuilt from it.</summary>
    public void SyncToSource_PositionsAndTriangles() {
      lock (_Lock) {
        if (_Geometry == null) return;
        _At2Mesh = _Geometry.ToPrirotra();
        _At2MeshGraph = null;
      }
    }

    void IPhysicalObjectRepresentation.SyncFromSource() => SyncFromSource_PositionsAndTriangles();

    void IPhysicalObjectRepresentation.SyncToSource() => SyncToSource_PositionsAndTriangles();
  }
}
