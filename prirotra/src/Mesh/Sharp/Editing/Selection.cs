/*
 * Exposes native selection operations on a triangle mesh, such as converting between face and
 * vertex selections, growing or shrinking a selection over several iterations, and splitting
 * vertices into connected components. Most managed overloads go through CommonSelectionTransform
 * or CommonSelectionIterativeTransform. These helpers pin the input array, call the native
 * function inside a trace scope, throw on a failing Result, update the mesh's memory pressure and
 * copy the native output into a managed int array. Connected components and vertex inversion use
 * their own code paths. TriangleMeshSelectionVertexErodeB_legacy is built from invert, dilate and
 * invert.
 */
using prirotra.DotNet;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static prirotra.DotNet.Values;

namespace prirotra.Mesh.Sharp.Editing
{
	public static class Selection
	{
		/// <summary>
		/// Matches the externs that take one selection and return one selection through an out
		/// pointer.
		/// </summary>
		internal unsafe delegate Result SelectionTransformNativeFunction(
	        void* mesh,
	        UnmanagedArray_int inSelection,
	        UnmanagedArray_int* outSelection
        );

        /// <summary>
        /// Same as the one-step shape, with an iteration count passed between input and output.
        /// </summary>
        internal unsafe delegate Result SelectionIterativeTransformNativeFunction(
            void* mesh,
            UnmanagedArray_int inSelection,
            int iterations,
            UnmanagedArray_int* outSelection
        );

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionVertexErodeB(
				void*        in_meshptr,
				UnmanagedArray_int  in_selection,
				int          in_iterations,
				UnmanagedArray_int* out_selection
			);

		/// <summary>
		/// Shared path for the single-output externs; functionName is used only to label the trace
		/// scope.
		/// </summary>
		internal unsafe static int[]
			CommonSelectionTransform(
				MeshHandle mesh,
				int[] inSelection,
                SelectionTransformNativeFunction function,
				string functionName)
		{
            // Left unassigned on purpose: taking its address below counts as a definite assignment
            // in C#, and the native call fills it.
            UnmanagedArray_int outSelection;

            using (var tracer = new ScopeTracer(functionName))
            fixed (int* inSelectionLock = inSelection)
            {
                // The pinned pointer is valid only inside this fixed block, so the native call has
                // to happen here.
                function(mesh, inSelection.ToUnmanaged(inSelectionLock), &outSelection).ThrowIfError();
            }

            // Runs after the trace scope has closed, once the native call has finished with the
            // mesh.
            mesh.UpdateMemoryPressure();
            // Converts the native array that the call filled into the array returned to the
            // caller.
            return outSelection.ToManaged();
		}

		internal unsafe static int[]
			CommonSelectionIterativeTransform(
				MeshHandle mesh,
				int[] inSelection,
				int iterations,
                SelectionIterativeTransformNativeFunction function,
                string functionName)
		{
            UnmanagedArray_int outSelection;

            using (var tracer = new ScopeTracer(functionName))
            fixed (int* inSelectionLock = inSelection)
            {
                // The iteration count is forwarded unchanged, with no range check in managed code;
                // zero or negative values go straight to the native function.
                function(mesh, inSelection.ToUnmanaged(inSelectionLock), iterations, &outSelection).ThrowIfError();
            }

            mesh.UpdateMemoryPressure();
            return outSelection.ToManaged();
		}
		public unsafe static int[]
			TriangleMeshSelectionVertexErodeB(
				MeshHandle mesh,
				int[] selection,
				int iterations)
		{
            // Uses the iterative path with the native erode variant and its own trace label.
            return CommonSelectionIterativeTransform(
				mesh,
				selection,
				iterations,
				TriangleMeshSelectionVertexErodeB,
				nameof(TriangleMeshSelectionVertexErodeB)
			);
		}

		/// <summary>
		/// Erodes by working on the complement: invert, dilate the inverse, then invert back.
		/// Example: with 5 vertices and selection {1,2,3}, the first inversion gives {0,4}; that
		/// set is dilated natively, and the vertices outside the dilated set are returned.
		/// </summary>
		public static int[]
			TriangleMeshSelectionVertexErodeB_legacy(
				MeshHandle mesh,
				int[] selection,
				int iterations)
		{
			// The inversion counts mesh positions, so the selection here must hold vertex indices.
			var invSelection = TriangleMeshSelectionVertexInvert(mesh, selection);
			var dilated = TriangleMeshSelectionVertexDilate(mesh, invSelection, iterations);
			var invertedBack = TriangleMeshSelectionVertexInvert(mesh, dilated);
			return invertedBack;
		}
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionFaceToVertex(
				void* pMeshHandle,

				UnmanagedArray_int    pInSelection,	// these are the indices of the triangles !
				UnmanagedArray_int* pOutSelection
			);

		/// <summary>
		/// Declared with this, so it can also be called as an extension on a MeshHandle.
		/// </summary>
		unsafe public static int[]
			TriangleMeshSelectionFaceToVertex(
				this MeshHandle   pMeshHandle,
				int[]  pInSelection
			)
		{
            return CommonSelectionTransform(
				pMeshHandle,
				pInSelection,
				TriangleMeshSelectionFaceToVertex,
				nameof(TriangleMeshSelectionFaceToVertex)
			);
		}

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionTriangleDilate(
				void*       in_meshptr,
				UnmanagedArray_int  in_selection,
				int         in_iterations,
				UnmanagedArray_int* out_selection
			);

		public unsafe static int[]
			TriangleMeshSelectionTriangleDilate(
				MeshHandle   mesh,
				int[]  selection,
				int          iterations
			)
		{
            return CommonSelectionIterativeTransform(
				mesh,
				selection,
				iterations,
				TriangleMeshSelectionTriangleDilate,
				nameof(TriangleMeshSelectionTriangleDilate)
			);
		}

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionVertexToFaceStrict(
				void* pMeshHandle,

				UnmanagedArray_int    pInSelection,
				UnmanagedArray_int* pOutSelection
			);

		public unsafe static int[] TriangleMeshSelectionVertexToFaceStrict(
				this MeshHandle   pMeshHandle,
				int[]  pInSelection
			)
		{
            return CommonSelectionTransform(
                pMeshHandle,
                pInSelection,
                TriangleMeshSelectionVertexToFaceStrict,
                nameof(TriangleMeshSelectionVertexToFaceStrict)
            );
		}

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionVertexToFace(
				void*        pMeshHandle,
				UnmanagedArray_int  pInSelection,
				UnmanagedArray_int* pOutSelection
			);

		public unsafe static int[]
			TriangleMeshSelectionVertexToFace(
				this MeshHandle   pMeshHandle,
				int[]  pInSelection
			)
		{
            return CommonSelectionTransform(
				pMeshHandle,
				pInSelection,
				TriangleMeshSelectionVertexToFace,
				nameof(TriangleMeshSelectionVertexToFace)
			);
		}

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshConnectedVertexComponents(
				void*       in_meshptr,
				UnmanagedArray_int  in_excluded,
				UnmanagedArray_int* out_componentsizes,
				UnmanagedArray_int* out_componentindices
			);

		/// <summary>
		/// Returns components built from two native output arrays; excluded defaults to none.
		/// </summary>
		unsafe public static Component[]
			TriangleMeshConnectedVertexComponents(
				MeshHandle mesh,
				int[] excluded = null)
		{
			// A null argument becomes an empty array, so ToUnmanaged below always gets an array,
			// even one of length 0.
			excluded = excluded ?? new int[0];

			UnmanagedArray_int
				componentSizes,
				componentIndices;

            using (var tracer = new ScopeTracer(nameof(TriangleMeshConnectedVertexComponents)))
            fixed (int* ptr = excluded)
			{
				// Unlike the shared helpers, this call fills two output arrays, so both are
				// declared and passed by address.
				TriangleMeshConnectedVertexComponents(mesh, excluded.ToUnmanaged(ptr), &componentSizes, &componentIndices).ThrowIfError();
			}

            mesh.UpdateMemoryPressure();
			// Built before the deletes below, because FromIndicesAndSizes reads the native
			// buffers, and deleting them first would leave it reading released memory.
			var processed = Component.FromIndicesAndSizes(componentIndices, componentSizes);
			// delete the buffers

			componentSizes.Delete().ThrowIfError();
			componentIndices.Delete().ThrowIfError();
			return processed;
		}

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectVerticesInsideSelection(
				void* in_meshptr,
				UnmanagedArray_int in_selection,
				UnmanagedArray_int* out_selection
			);

		public unsafe static int[]
			TriangleMeshSelectVerticesInsideSelection(
				this MeshHandle mesh,
				int[] selection)
		{
            return CommonSelectionTransform(
				mesh,
				selection,
				TriangleMeshSelectVerticesInsideSelection,
				nameof(TriangleMeshSelectVerticesInsideSelection)
			);
		}

		public static int[]
			TriangleMeshSelectionVertexInvert(
				MeshHandle mesh,
				int[] selection)
		{
            // A set gives constant-time membership tests and absorbs duplicates in the input.
            var lookup = new HashSet<int>(selection);
            // The result is every index from 0 to the position count minus 1 that is not in the
            // selection, in ascending order. Example: with 5 positions and selection {1,3,3,7},
            // the result is {0,2,4}; the duplicate 3 is absorbed and 7 is ignored because it lies
            // outside the range.
            return Enumerable.Range(0, mesh.GetPositionsUnsafe().itemCount).Where(t => !lookup.Contains(t)).ToArray();
        }


        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionVertexErode(
				void* in_meshptr,
				UnmanagedArray_int in_selection,
				int in_iterations,
				UnmanagedArray_int* out_selection
			);

		public unsafe static int[]
			TriangleMeshSelectionVertexErode(
				MeshHandle mesh,
				int[] selection,
				int iterations)
		{
            return CommonSelectionIterativeTransform(
				mesh,
				selection,
				iterations,
				TriangleMeshSelectionVertexErode,
				nameof(TriangleMeshSelectionVertexErode)
			);
		}

		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectionVertexDilate(
				void* in_meshptr,
				UnmanagedArray_int in_selection,
				int in_iterations,
				UnmanagedArray_int* out_selection
			);

		public unsafe static int[]
			TriangleMeshSelectionVertexDilate(
				this MeshHandle mesh,
				int[] selection,
				int iterations)
		{
            // Declared as an extension method, unlike the erode overloads, so it can be called as
            // mesh.TriangleMeshSelectionVertexDilate(...).
            return CommonSelectionIterativeTransform(
				mesh,
				selection,
				iterations,
				TriangleMeshSelectionVertexDilate,
				nameof(TriangleMeshSelectionVertexDilate)
			);
		}

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		unsafe public static extern Result
			TriangleMeshSelectWayFromVertexSelectionBorder(
				void*        in_meshptr,
				UnmanagedArray_int  in_selection,
				UnmanagedArray_int* out_way);

		public unsafe static int[]
			TriangleMeshSelectWayFromVertexSelectionBorder(
				MeshHandle mesh,
				int[] selection
			)
		{
            // Uses the single-output path; the native result is returned as a plain int array like
            // the other selections.
            return CommonSelectionTransform(
				mesh,
				selection,
				TriangleMeshSelectWayFromVertexSelectionBorder,
				nameof(TriangleMeshSelectWayFromVertexSelectionBorder)
			);
		}
	}
}
