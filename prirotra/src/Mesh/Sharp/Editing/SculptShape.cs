/*
 * Runs native sculpting operations (smoothing, expanding and contracting, as named) on a selection
 * of a triangle mesh with per-entry weights. Each public managed overload opens a trace scope and
 * passes its extern counterpart to SculptTriangleMeshShapeInternal, which pins the managed arrays,
 * calls the native function and turns a failing Result into an exception. Failures are traced
 * before they are rethrown to the caller.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;
using static prirotra.DotNet.Values;

namespace prirotra.Mesh.Sharp.Editing
{
	public class SculptShape
	{
		/// <summary>
		/// One signature shared by the three externs, so the internal helper can run any of them;
		/// the last argument is the address where native code writes its output array.
		/// </summary>
		unsafe protected delegate Result SculptFunction(
			void* pMeshHandle,
			UnmanagedArray_int pSelection,
			UnmanagedArray_double pWeights,
			UnmanagedArray_double* pOutVertices
		);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        unsafe public static extern Result
        	ExpandTriangleMeshAccumulateNormals(
        		void*        pMeshHandle,
        		UnmanagedArray_int  pSelection,
        		UnmanagedArray_double pWeights,
        		UnmanagedArray_double* pOutVertices
        	);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        unsafe public static extern Result
        	ContractTriangleMeshAccumulateNormals(
        		void*        pMeshHandle,
        		UnmanagedArray_int  pSelection,
        		UnmanagedArray_double pWeights,
        		UnmanagedArray_double* pOutVertices
        	);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
	    unsafe public static extern Result
	    	SmoothTriangleMesh(
	    		void*        pMeshHandle,
	    		UnmanagedArray_int  pSelection,
	    		UnmanagedArray_double pWeights,
	    		UnmanagedArray_double* pOutVertices
	    	);

        unsafe public static void
        	SmoothTriangleMesh(
        		MeshHandle   pMeshHandle,
        		int[]        pSelection,
        		double[]     pWeights
        	)
            {
            using var tracer = new ScopeTracer($"{nameof(SmoothTriangleMesh)}");
            // The method group resolves to the extern, not to this overload, because only the
            // extern's parameter types match SculptFunction.
            SculptTriangleMeshShapeInternal(pMeshHandle, pSelection, pWeights, SmoothTriangleMesh);
        }

        unsafe public static void
        	ExpandTriangleMeshAccumulateNormals(
        		MeshHandle   pMeshHandle,
        		int[]        pSelection,
        		double[]     pWeights
        	)
            {
            using var tracer = new ScopeTracer($"{nameof(ExpandTriangleMeshAccumulateNormals)}");
            SculptTriangleMeshShapeInternal(pMeshHandle, pSelection, pWeights, ExpandTriangleMeshAccumulateNormals);
        }

        unsafe public static void
        	ContractTriangleMeshAccumulateNormals(
        		MeshHandle   pMeshHandle,
        		int[]        pSelection,
        		double[]     pWeights
        	)
            {
            using var tracer = new ScopeTracer($"{nameof(ContractTriangleMeshAccumulateNormals)}");
            SculptTriangleMeshShapeInternal(pMeshHandle, pSelection, pWeights, ContractTriangleMeshAccumulateNormals);
        }

        unsafe protected static void
        	SculptTriangleMeshShapeInternal(
        		MeshHandle         pMeshHandle,
        		int[]        pSelection,
        		double[]     pWeights,

        		SculptFunction       pFunction
        	)
        {

        	// Receives the native output array. Nothing here reads it back; it is deleted after the call.
        	UnmanagedArray_double
	            positions = default;

	        // Any failure, including a non-success Result turned into an exception by
	        // ThrowIfError, is traced and then rethrown to the caller.
	        try
	        {
                // Pinning stops the garbage collector from moving the arrays while native code
                // holds the pointers made by ToUnmanaged; those pointers are valid only inside
                // this block.
                fixed (int* pSelectionLock = pSelection)
                fixed (double* pWeightsLock = pWeights)
	            {
		            {
			            // Passing &positions lets the native function fill the local in place;
			            // ThrowIfError runs before the next line, so Delete runs only after a
			            // successful call.
			            pFunction(pMeshHandle, pSelection.ToUnmanaged(pSelectionLock), pWeights.ToUnmanaged(pWeightsLock), &positions).ThrowIfError();
			            // The Result of Delete is checked as well, so a failed release also
			            // reaches the caller as an exception.
			            positions.Delete().ThrowIfError();
                    }
	            }
            }
	        catch (Exception exc) { exc.TraceErrorException(false); throw; }
        }
	}
}
