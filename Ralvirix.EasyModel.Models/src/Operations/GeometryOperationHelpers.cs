using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Editing;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using g3;
using HelixToolkit.SharpDX.Core;
using Matrix = SharpDX.Matrix;
using Vector3 = System.Numerics.Vector3;
using Quaternion = SharpDX.Quaternion;
using static prirotra.MeshHelixSharpDx.MeshExtensions;
using static System.Math; 
using static System.MathF;
using static prirotra.HelixSharpDx.SharpDxQuaternionExtensions;
using static prirotra.MeshGeometry3Sharp.DMesh3RemeshExtensions;
using static prirotra.Mesh.Sharp.MeshExtensions;
using AABB=g3.AxisAlignedBox3d;

using static Ralvirix.EasyModel.Models.Operations.G3SharpDx;

namespace Ralvirix.EasyModel.Models.Operations {
	/// <summary>
	/// helper stuff for geometry operations performed by voice commands
	/// </summary>
	public static class GeometryOperationHelpers {
		
		/// <summary>
		/// Subtracts a large subdivided box whose corner sits just above minimumPosition, removing
		/// everything on that side.
		/// </summary>
		public static void CutPlaneFilled(ref MeshHandle currentResult, Vector3 minimumPosition,float tolerance=0.0078125f /*1/128*/  ) {
			
			MeshBuilder plane = new MeshBuilder(true,false,false);
			// The box spans 200 units from its center, so it covers the model only if the model
			// fits in that extent.
			plane.AddBox(new SharpDX.Vector3(100,-100,100), 200,200,200);

			// Eight linear subdivisions give the box enough vertices for the boolean to follow the
			// cut.
			for (int i = 0; i < 8; i++) {
				plane.SubdivideLinear();
			}
			MeshHandle planeMesh = plane.ToMeshGeometry3D().ToPrirotra();

			// Offsetting by tolerance in y keeps the cut face off coplanar geometry; the -1 in x
			// and z moves the box further out.
			Vector3 translatedMin = minimumPosition  +new Vector3(-1,tolerance,-1);

			// Duplicate vertices from the box faces would leave the box open for the boolean.
			planeMesh.DeleteExactDuplicateVertices();
			// Boolean tolerance is 0.9 of the offset so the offset stays larger than it.
			currentResult = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B, 
				new BooleanOperations.Parameters(currentResult,Constants.IDENTITY_ARRAY,
					planeMesh, (Matrix4x4.CreateTranslation(translatedMin)).Flatten().ToDoubleArray(),(double) tolerance*0.9f));
		}
    /// <summary>
    /// Writes both operands to obj files named with a fresh guid and the tolerance, so each failure
    /// gets its own pair.
    /// </summary>
    public static void DealBooleanFailed(BooleanOperations.Failed ex)
    {
        ex.TraceErrorException();
        string guid = Guid.NewGuid().ToString("N");
        string name = "BooleanFail_"+guid+"_"+ex.Parameters.tolerance.ToString(System.Globalization.CultureInfo.InvariantCulture);
        DebugExport.Do(new MeshOutputEventArgs(ex.Parameters.meshA,name+"_A" , ex.Parameters.matrixA, "obj"));
        DebugExport.Do(new MeshOutputEventArgs(ex.Parameters.meshB,name+"_B" , ex.Parameters.matrixB, "obj" ));
        
        
    }

    /// <summary>
    /// create cylinder between positions oriented at first point, with radius
    /// </summary>
    /// <param name="from">origin along z-axis</param>
    /// <param name="to">outbound position along z-axis</param>
    /// <param name="radius">radius of cylinder</param>
    /// <param name="lookAtUp">up vector used to define the twisting</param>
    /// <param name="horizontalDiv">division (tesselation)</param>
    public static MeshHandle GenerateAt2Cylinder(
	    Vector3 from,
	    Vector3 to,
	    float radius,
	    Vector3 lookAtUp,
	    int horizontalDiv=36
	) {
		
		// Clamping the radius keeps the division by radius below finite.
		radius = MathF.Max(0.00001f,radius);
		
		Vector3 n = to - from;
		float height = n.Length();

		// =2πRh/(2πr)^2 = R/(2 r π) h/r =1/(2 π) (h/r)
		float circumApproX = 1f / (2f * MathF.PI) * (height / radius);
		int circumDiv = System.Math.Clamp((int) MathF.Round(circumApproX * horizontalDiv), 0, 1024);
		
		MeshHandle m = Primitives.CreateTriangleMeshCylinder(horizontalDiv, circumDiv, radius, true, true); 


		// Rotates the cylinder's axis onto from→to, with lookAtUp fixing the twist about that
		// axis.
		Quaternion  q = LookAtCorrect(n.ToSharpDX(),lookAtUp.ToSharpDX());

		// Order matters: stretch along y to the height, turn y onto z, then rotate and move to
		// from.
		Matrix mat = Matrix.Scaling(1,height,1 ) *
		             Matrix.RotationX(-MathF.PI/2) *
		             Matrix.AffineTransformation(1, q, from.ToSharpDX());
		m.Transform(mat.ToDoubleArray());

		return m;

	}
	
	/// <summary>
	/// create a cylinder with prirotra, adjusting subdivision to "equal" normal size if desired.
	/// </summary>
	/// <param name="height">height or length</param>
	/// <param name="radius">radius</param>
	/// <param name="subdivideEvenly">when true subdivide "evenly", when true resulting triangle height is not much "higher" than in x-direction</param>
	public static MeshHandle GenerateAt2Cylinder(float height,float radius,bool subdivideEvenly=true) {
	    
		radius = MathF.Max(0.00001f,radius);
		
		const int HORIZONTAL_DIV=36;
		
		// =2πRh/(2πr)^2 = R/(2 r π) h/r =1/(2 π) (h/r)
		float circumApproX = subdivideEvenly ? 1f / (2f * MathF.PI) * (height / radius) : 1f;
		int circumDiv = System.Math.Clamp((int) MathF.Round(circumApproX * HORIZONTAL_DIV), 0, 1024);
		
		MeshHandle m = Primitives.CreateTriangleMeshCylinder(HORIZONTAL_DIV, circumDiv, radius, true, true); 
		
		Matrix mat = Matrix.Scaling(1, height, 1);
		m.Transform(mat.ToDoubleArray());

		return m;

	}
	

	public static float TangentOfAngle(double pAngleDegrees) =>
		(float)Math.Tan((Math.PI / 180.0) *pAngleDegrees);

	[Obsolete("use FindSurfacePathDijkstra")]
	public static MeshHandle CutAndExtractAlongSeamExact(SurfaceSeam seam, MeshHandle source, IProjectionTarget projectionTarget,
		CancellationToken cancel) {
		ErrorHandling.Require(seam.Points.Count>=3,"enough points in seam");
		ErrorHandling.Require(seam.Closed,"seam closed");
		ErrorHandling.Require(source,"content set");
		
		// Sampling runs before projection and conversion so the later steps see the denser seam.
		SurfaceSeam seamSampled = seam.SampleHermiteCubic(0.25f,true); 
		cancel.ThrowIfCancellationRequested();
		
		SurfaceSeam projectedSeam = seamSampled.Project(projectionTarget);
		cancel.ThrowIfCancellationRequested();
		
		DCurve3 seamDc = projectedSeam.ToGeometry3Sharp();
		cancel.ThrowIfCancellationRequested();

		DMesh3 dm = source.ToGeometry3Sharp();
		cancel.ThrowIfCancellationRequested();

		DMeshAABBTree3 tree = new DMeshAABBTree3(dm,true);

		// declare the triangles the belong to the closed curve which is our region to cut out
		MeshFacesFromLoop inside = new MeshFacesFromLoop(dm, seamDc,tree);

		MeshFaceSelection seamFaceSelection = new MeshFaceSelection(dm);
		seamFaceSelection.Select(inside.InteriorTriangles);

		// Growing the selection four rings keeps the cut path inside the submesh.
		const int GROW_SELECTION_SIZE = 4;
		for (int i = 0; i < GROW_SELECTION_SIZE; i++) {
			seamFaceSelection.ExpandToOneRingNeighbours();
		}
		cancel.ThrowIfCancellationRequested();

		DSubmesh3 seamedMesh = new DSubmesh3(dm, seamFaceSelection, 0);
		
		
		DMesh3 seamedMesh2 = seamedMesh.SubMesh;
		// Subdivision gives the path search finer edges to follow.
		seamedMesh2.SubdividePrioritized(0.5);
			
		MeshHandle seamedMesh2Prirotra = seamedMesh2.ToPrirotra();
		
		GraphHandle seamedMesh2AtGraph = seamedMesh2Prirotra.CreateTriangleGraph();

		// Only seamSampled and the subdivided submesh are passed on.
		MeshHandle cutMesh = CutAndExtractAlongSeam(seamSampled,seamedMesh2Prirotra, cancel);
		
		return cutMesh;
	}

	public static MeshHandle CutAndExtractAlongSeam(SurfaceSeam seam, MeshHandle source, CancellationToken cancel) {
			
		Preconditions.Require(seam.Points.Count>=3,"enough points in seam");
		Preconditions.Require(seam.Closed,"seam closed");

		Tuple<MeshHandle, int[]> tuple = CutAlongSeamWithAutomaticPartialGraph(seam, source, cancel);
		MeshHandle cutOut = tuple.Item1;
		cancel.ThrowIfCancellationRequested();

		// Turns the cut boundary into the enclosed faces; throws SelectionInvalidException when
		// too little is enclosed.
		int[] selectedVertices= SelectionPathToEnclosingFacesSafer(cutOut, tuple.Item2 );

		cancel.ThrowIfCancellationRequested();

			
		MeshHandle mirrorMeshHandle = cutOut.CreateTriangleMeshFromFaceSelection(selectedVertices);
		// Clears leftovers of the face extraction before the mesh is returned.
		mirrorMeshHandle.DeleteAllArtifacts();
		return mirrorMeshHandle;
	}
	
	public static int[] SelectionPathToEnclosingVerticesSafer(MeshHandle mesh, int[] path) {
		// The enclosed region must hold at least 0.1% of the vertices; e.g. 50 of 50000.
		double minimumRequiredSelectionOfMesh = mesh.GetPositionsUnsafe().itemCount * 0.001;
			
		int[] path2 = path;
		int[] selectedVertices = Array.Empty<int>();
		const int DILATION_RETRIES = 2; 
		
		// Each retry widens the path by one vertex ring, closing gaps that let the inside go
		// empty; at most two tries.
		for (int i = 0; i < DILATION_RETRIES; i++) {
			selectedVertices = mesh.TriangleMeshSelectVerticesInsideSelection(path2);
			if (selectedVertices.Length < minimumRequiredSelectionOfMesh) {
				path2 = mesh.TriangleMeshSelectionVertexDilate(path2, 1);
			}
			else {
				break;
			}
		}
		
		if (selectedVertices.Length < minimumRequiredSelectionOfMesh) {
			throw new SelectionInvalidException();
		}

		return selectedVertices;
	}
	
	public static int[] SelectionPathToEnclosingFacesSafer(MeshHandle mesh, int[] path) {
		

			
		int[] selectedVertices = SelectionPathToEnclosingVerticesSafer(mesh, path);
		int[] selectedFaces = mesh.TriangleMeshSelectionVertexToFace(selectedVertices);
		return selectedFaces;
	}

	public static MeshHandle CutAndExtractAlongSeamUsingG3(SurfaceSeam seam, PhysicalGeometry source,bool biggest=false) {
		ErrorHandling.Require(seam.Points.Count>=3,"enough points in seam");
		ErrorHandling.Require(seam.Closed,"seam closed");
		ErrorHandling.Require(source,"content set");

		// Set before SampleAndSnap uses the source graph.
		source.IsSurfaceSearchOptimized = true;

		// relieve the wrapping
		seam = seam.SampleSmoothCubicAbsolute(2);

		// cut at surface again
		seam = seam.SampleAndSnap(source.At2MeshGraph);
			
		DCurve3 dc2 = seam.ToGeometry3Sharp();
		DMesh3 dm = source.At2Mesh.ToG3();

		DMeshAABBTree3 tree = new DMeshAABBTree3(dm,true);

		// declare the triangles the belong to the closed curve which is our region to cut out
		int initialTriangle = tree.FindNearestTriangle(seam.Center.ToGeometry3Sharp());
		MeshFacesFromLoop inside = new MeshFacesFromLoop(dm, dc2,tree,initialTriangle);

		HashSet<int> interior;
		var interior2 = interior = inside.PathTriangles.ToHashSet();

		MeshEditor editor = new MeshEditor(dm);
		
		// Removing the triangles along the path splits the mesh into regions on either side of the
		// seam.
		editor.RemoveTriangles(dm.TriangleIndices().Where(t=>interior2.Contains(t) ),true);


		DMesh3[] parts = MeshConnectedComponents.Separate(dm);
		// Fewer than two components means the seam did not divide the surface.
		if( parts.Length <2) throw new SelectionInvalidException();

		if (biggest) {
			var largest = parts.Highest(t=>t.TriangleCount);
			dm = largest;
		}
		else {
			var smallest = parts.Lowest(t=>t.TriangleCount);
			dm = smallest;
		}


		MeshBoundaryLoops mb = new MeshBoundaryLoops(dm);
		// Only the first boundary loop is moved onto the seam curve.
		var drawLineAlongMe = mb[0].Vertices;
		tree.Build();
		var target = new DCurveProjectionTarget(dc2);
		// tweak
		foreach (var vId in drawLineAlongMe) {
			dm.SetVertex(vId,target.Project(dm.GetVertex(vId),-1));
		}
		
		return dm.ToPrirotra();
	}
	
	
	public static (GraphHandle graphUsed ,int[] path, double[] lengthsPerSegment) 
		FindSmoothSurfacePath(SurfaceSeam seam, MeshHandle surface ,CancellationToken cancel) {
		
		if (surface == null) throw new ArgumentNullException(nameof(surface));

		SurfaceSeam seamSampled = seam.SampleHermiteCubic(0.5f, true);
		
		cancel.ThrowIfCancellationRequested();
		
		var newPositions = seamSampled.FlattenPositions().ToDoubleArray();
		cancel.ThrowIfCancellationRequested();
			
		// Worked number 11 is passed unchanged to the path search.
		var result2 = surface.FindSurfacePathDijkstra(newPositions,11 );

		return result2;
		
	}
	
	/// <summary>
	/// cuts the mesh along the smooth surface path found for the seam
	///
	/// the source mesh is not modified when copySource is true
	/// </summary>
	/// <param name="seam">closed seam to cut along</param>
	/// <param name="source">source mesh</param>
	/// <param name="cancel">cancellation</param>
	/// <param name="copySource">when true the cut is performed on a copy of the source mesh</param>
	/// <returns>the cut mesh and the vertices along the cut</returns>
	/// <exception cref="ArgumentNullException"></exception>
	/// <exception cref="OperationCanceledException"></exception>
	public static Tuple<MeshHandle, int[]> CutAlongSeamWithAutomaticPartialGraph(SurfaceSeam seam, MeshHandle source,CancellationToken cancel, bool copySource=true) {
		
		// When copySource is false the caller's mesh is cut in place.
		MeshHandle s = copySource ?source.Copy() : source;
		
		var r = FindSmoothSurfacePath(seam,s,cancel);

		cancel.ThrowIfCancellationRequested();
			
		int[] path = r.path;
		int[] verts = s.TriangleMeshCutAlongPath(r.graphUsed,path);

		return new Tuple<MeshHandle, int[]>(s,verts);
	}
	
	/// <summary>
	/// cuts the mesh along the seam snapped to the given surface graph
	/// </summary>
	/// <param name="seam">closed seam to cut along</param>
	/// <param name="source">source mesh</param>
	/// <param name="surfaceGraph">graph matching the surface</param>
	/// <param name="cancel">cancellation</param>
	/// <param name="copySource">when true the cut is performed on a copy of the source mesh</param>
	/// <returns>the cut mesh and the vertices along the cut</returns>
	/// <exception cref="OperationCanceledException"></exception>
	public static Tuple<MeshHandle, int[]> CutAlongSeam(SurfaceSeam seam, MeshHandle source,
		GraphHandle surfaceGraph, CancellationToken cancel,bool copySource=true) {
			
		ErrorHandling.Require(seam.Points.Count>=3,"enough points in seam");
		ErrorHandling.Require(seam.Closed,"seam closed");
		ErrorHandling.Require(source,"content set");
			
		SurfaceSeam sampled = seam.SampleHermiteCubic(0.5f, true);
		SurfaceSeam sampled2 = sampled.SampleAndSnap(surfaceGraph);
		
		cancel.ThrowIfCancellationRequested();
		
		int count = sampled2.Points.Count;
			
		int[] path = new int[count];
			
		// Each snapped point's Source is taken as a vertex index of surfaceGraph.
		for (int i = 0; i < count; i++) {
			path[i] = (int)sampled2.Points[i].Source;
		}
		
		
		
		MeshHandle s = copySource ?source.Copy() : source;
		
		int[] verts = s.TriangleMeshCutAlongPath(surfaceGraph,path);
			
		return new Tuple<MeshHandle, int[]>(s,verts);
	}
		
}
}
