/*
 * Wraps native jaw functions from at2meshdll.dll in managed overloads. Jaws builds a jaw base or
 * fills undercuts on a mesh in place, and Prosthesis splits a jaw into lower and upper meshes and
 * prepares helper meshes for that split. Each wrapper packs scalars into small double arrays, pins
 * every array with fixed for the length of the native call, converts it with ToUnmanaged and runs
 * the call inside a ScopeTracer. A non-OK Result becomes an exception through ThrowIfError, so
 * later steps such as UpdateMemoryPressure are skipped on failure. Native output arrays come back
 * through ToManaged(true), and native output meshes are wrapped in new MeshHandle objects.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp.Dental
{
    /// <summary>
    /// In-place jaw operations: each managed overload changes the passed mesh and then refreshes
    /// that mesh's memory pressure.
    /// </summary>
    public static class Jaws
    {
        /// <summary>
        /// The managed overload below passes its MeshHandle where this signature wants a void*,
        /// which relies on MeshHandle's conversion to a pointer.
        /// </summary>
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CreateBaseSimple(void* mesh, UnmanagedArray_double unmanagedArray_Double);
        /// <summary>
        /// creates a jaw base using a 3d plane in space as cut condition
        /// </summary>
        /// <param name="extrudeStepDistance">step distance for the drag extrude operation (for saftey against numbers erros has to b enegative)</param>
        public static unsafe void CreateBaseSimple(this MeshHandle mesh, double length, double extrudeStepDistance)
        {
            // The native side reads these by position: index 0 is length and index 1 is the
            // extrude step. The sign of the step is forwarded unchanged and is not checked here.
            var managedArray = new double[] { length, extrudeStepDistance };
            // The pinned pointer is valid only inside the fixed block, which ends with the native
            // call.
            using (var t = new ScopeTracer())
                fixed (double* managedToIntPtr = managedArray)
                    CreateBaseSimple(mesh, managedArray.ToUnmanaged(managedToIntPtr, 1)).ThrowIfError();
            // Runs only after a successful call, because ThrowIfError throws first; the native
            // mesh data may have changed size.
            mesh.UpdateMemoryPressure();
        }

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result CreateBase(void* in_meshptr,
            UnmanagedArray_double in_params, // base_length, base_expansion
            UnmanagedArray_double in_bottom_plane,
            UnmanagedArray_int* out_mapping
            );
        /// <param name="baseLength">in dataset units</param>
        /// <param name="bottomPlaneOrigin">if both bottom plane origin and direction are passed then these values are used to cut - otherwise a normal cut is performed</param>
        /// <param name="bottomPlaneDirection">if both bottom plane origin and direction are passed then thes evalues are used to cut - otherwise a normal cut is performed</param>
        public static unsafe int[] CreateBase(MeshHandle mesh, double baseLength, double baseExpansion, double[] bottomPlaneOrigin = null, double[] bottomPlaneDirection = null)
        {
            // Same two-slot layout as CreateBaseSimple: baseLength first, then baseExpansion.
            var managedInParams = new double[] { baseLength, baseExpansion };

            // Stays empty unless both plane arrays are given; fixed over an empty array yields a
            // null pointer, which the parameter docs tie to the normal cut.
            var managedBottomPlane = new double[] { };
            // If only one of the two arrays is given, both are ignored. Direction comes before
            // origin, so origin (0,0,-5) with direction (0,0,1) gives {0,0,1,0,0,-5}. Only the
            // first three entries of each array are read, and a shorter array throws
            // IndexOutOfRangeException.
            if (bottomPlaneOrigin != null && bottomPlaneDirection != null)
                managedBottomPlane = new double[] { bottomPlaneDirection[0], bottomPlaneDirection[1], bottomPlaneDirection[2], bottomPlaneOrigin[0], bottomPlaneOrigin[1], bottomPlaneOrigin[2] };

            // The native call fills this through its address; it is read only after ThrowIfError
            // has passed.
            UnmanagedArray_int pathPtr;
            using (var t = new ScopeTracer())
                fixed (double* managedylo = managedInParams)
                fixed (double* managedylosel = managedBottomPlane)
                    CreateBase(
                        mesh,
                        managedInParams.ToUnmanaged(managedylo, 1),
                        managedBottomPlane.ToUnmanaged(managedylosel, 3),
                        &pathPtr
                    ).ThrowIfError();
            mesh.UpdateMemoryPressure();
            return pathPtr.ToManaged(true);

        }
        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result JawFillUndercut(void* in_meshptr,
        UnmanagedArray_int in_teeth_sel,
        UnmanagedArray_double in_undercut_direction,
        UnmanagedArray_double in_bottom_plane,
        UnmanagedArray_double in_params,
        UnmanagedArray_int* out_mapping
        );

        /// <summary>
        /// Fills undercuts on the mesh in place along undercutDirection for the given teeth
        /// selection, with an optional bottom plane built exactly as in CreateBase, and returns the
        /// ints from out_mapping.
        /// </summary>
        public static unsafe int[] JawFillUndercut(MeshHandle mesh, // inout
        double snapping, // inparam
        int[] teethSelection, // from face color
        double[] undercutDirection, // overwrites the z-coordinate of input and output points
        double[] bottomPlaneOrigin, double[] bottomPlaneDirection
        )
        {
            // The only native parameter slot holds snapping.
            var managedInParams = new double[] { snapping };

            var managedBottomPlane = new double[] { };
            // Unlike in CreateBase, the plane arguments have no defaults, but null for either one
            // still leaves the plane array empty.
            if (bottomPlaneOrigin != null && bottomPlaneDirection != null)
                managedBottomPlane = new double[] {
                    bottomPlaneDirection[0], bottomPlaneDirection[1], bottomPlaneDirection[2],
                    bottomPlaneOrigin[0], bottomPlaneOrigin[1], bottomPlaneOrigin[2] };

            UnmanagedArray_int pathPtr;
            // undercutDirection is passed with 3, like the plane array; teethSelection and the
            // parameters are passed with 1.
            using (var t = new ScopeTracer())
                fixed (double* undercutDirectionPtr = undercutDirection)
                fixed (double* _managedBottomPlanePtr = managedBottomPlane)
                fixed (double* managedylosel = managedInParams)
                fixed (int* teethSelPtr = teethSelection)
                    JawFillUndercut(
                        mesh,
                        teethSelection.ToUnmanaged(teethSelPtr, 1),
                        undercutDirection.ToUnmanaged(undercutDirectionPtr, 3),
                        managedBottomPlane.ToUnmanaged(_managedBottomPlanePtr, 3),
                        managedInParams.ToUnmanaged(managedylosel, 1),
                        &pathPtr
                    ).ThrowIfError();
            mesh.UpdateMemoryPressure();
            return pathPtr.ToManaged(true);
        }

    }

    /// <summary>
    /// Holds static wrappers for jaw separation. Each managed overload takes the native function's
    /// name and swaps void* for MeshHandle and unmanaged arrays for double[].
    /// </summary>
    public class Prosthesis
    {
        #region C to C# Wrapper Implementations

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result JawSeparateFinalize(void* in_jaw,
            void* in_lower,
            void* in_upper,
            void* in_helper_lower,
            void* in_helper_upper,
            UnmanagedArray_double in_spline,
            UnmanagedArray_double in_arc_endpoints,
            UnmanagedArray_double in_arc_controlpoints,
            UnmanagedArray_double in_drillholes_info,
            UnmanagedArray_double in_params,
            void** out_lower,
            void** out_upper
            );

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result JawSeparatePrepareHelperMeshes(void* in_jaw,
            UnmanagedArray_double in_spline,
            UnmanagedArray_double in_params,
            UnmanagedArray_double in_arc_endpoints,
            UnmanagedArray_double in_arc_controlpoints,
            UnmanagedArray_double in_drillholes_info,
            void** out_lower,
            void** out_upper,
            void** out_lower_sdf,
            void** out_upper_sdf
        );

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result JawSeparateExtractDrillholeGeometry(void* in_jaw, UnmanagedArray_double* out_drillholes_info);

        [DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe Result JawSeparate(void* in_mesh,
            UnmanagedArray_double in_spline,
            UnmanagedArray_double in_arc_endpoints,
            UnmanagedArray_double in_arc_controlpoints,
            UnmanagedArray_double in_params, // 	detect_seam_offset,
                                             // 	base_length, 
                                             //	base_expansion,
            void** out_lower,
            void** out_upper
            );

        #endregion

        #region Nicer Signatures

        /// <summary>
        /// Both input tuples are read as (upper, lower): Item2 goes to the lower slots and Item1 to
        /// the upper slots. This matches the first tuple returned by
        /// JawSeparatePrepareHelperMeshes. The result is also (upper, lower), which is the reverse
        /// of JawSeparate's order, so a JawSeparate result has to be swapped before it is passed
        /// here.
        /// </summary>
        public static unsafe ValueTuple<MeshHandle, MeshHandle> JawSeparateFinalize(MeshHandle inJaw, ValueTuple<MeshHandle, MeshHandle> jawParts, ValueTuple<MeshHandle, MeshHandle> helperParts, double[] in_spline, double[] arcEndpoints, double[] arcControlpoints, double[] drillholesInfo, double[] parameters)
        {
            void* outLowerMeshPtr, outUpperMeshPtr;
            // The spline, arc endpoints and arc control points are passed with 3, and the
            // drillhole info and parameters with 1.
            using (var t = new ScopeTracer())
                fixed (double* inSplinePtr = in_spline)
                fixed (double* arcEndpointsPtr = arcEndpoints)
                fixed (double* arcControlpointsPtr = arcControlpoints)
                fixed (double* drillholesInfoPtr = drillholesInfo)
                fixed (double* parametersPtr = parameters)
                    JawSeparateFinalize(inJaw, jawParts.Item2, jawParts.Item1, helperParts.Item2, helperParts.Item1,
                    in_spline.ToUnmanaged(inSplinePtr, 3),
                    arcEndpoints.ToUnmanaged(arcEndpointsPtr, 3),
                    arcControlpoints.ToUnmanaged(arcControlpointsPtr, 3),
                    drillholesInfo.ToUnmanaged(drillholesInfoPtr, 1),
                    parameters.ToUnmanaged(parametersPtr, 1),
                    &outLowerMeshPtr, &outUpperMeshPtr
                ).ThrowIfError();
            // Upper first, lower second.
            return new ValueTuple<MeshHandle, MeshHandle>(new MeshHandle(outUpperMeshPtr), new MeshHandle(outLowerMeshPtr));
        }

        /// <summary>
        /// helper meshes are for cuttings - they sit exactly on top of each other!
        /// </summary>
        /// <returns>helper lower and upper</returns>
        public static unsafe ValueTuple<ValueTuple<MeshHandle, MeshHandle>, ValueTuple<MeshHandle, MeshHandle>> JawSeparatePrepareHelperMeshes(MeshHandle jawClosed,
            double[] spline, double[] in_params, double[] in_arc_endpoints, double[] in_arc_controlpoints, double[] in_drillholes_info)
        {
            // Four native meshes come back: a plain lower/upper pair and an SDF-named lower/upper
            // pair.
            void* outLowerMeshPtr, outUpperMeshPtr, outLowerMeshPtrSDF, outUpperMeshPtrSDF;

            // The argument order follows the native signature, which puts in_params second.
            // JawSeparateFinalize puts its parameters last.
            using (var t = new ScopeTracer())
                fixed (double* inSplinePtr = spline)
                fixed (double* in_paramsPtr = in_params)
                fixed (double* in_arc_endpointsPtr = in_arc_endpoints)
                fixed (double* in_arc_controlpointsPtr = in_arc_controlpoints)
                fixed (double* in_drillholes_infoPtr = in_drillholes_info)
                    JawSeparatePrepareHelperMeshes(jawClosed,
                        spline.ToUnmanaged(inSplinePtr, 3),
                        in_params.ToUnmanaged(in_paramsPtr, 1),
                        in_arc_endpoints.ToUnmanaged(in_arc_endpointsPtr, 3),
                        in_arc_controlpoints.ToUnmanaged(in_arc_controlpointsPtr, 3),
                        in_drillholes_info.ToUnmanaged(in_drillholes_infoPtr, 1),
                        &outLowerMeshPtr, &outUpperMeshPtr, &outLowerMeshPtrSDF, &outUpperMeshPtrSDF
                        ).ThrowIfError();
            // Only the input jaw's memory pressure is refreshed here.
            jawClosed.UpdateMemoryPressure();
            // The result has the shape ((upper, lower), (SDF upper, SDF lower)). Its first tuple
            // is in the order JawSeparateFinalize expects for helperParts.
            return new ValueTuple<ValueTuple<MeshHandle, MeshHandle>, ValueTuple<MeshHandle, MeshHandle>>(
                new ValueTuple<MeshHandle, MeshHandle>(new MeshHandle(outUpperMeshPtr), new MeshHandle(outLowerMeshPtr)),
                new ValueTuple<MeshHandle, MeshHandle>(new MeshHandle(outUpperMeshPtrSDF), new MeshHandle(outLowerMeshPtrSDF))
            );
        }
        /// <summary>
        /// Returns the native drillhole output for the jaw as a flat double array, with no grouping
        /// applied.
        /// </summary>
        public static unsafe double[] JawSeparateExtractDrillholeGeometry(MeshHandle jaw)
        {
            UnmanagedArray_double pathPtr;
            using (var t = new ScopeTracer())
                JawSeparateExtractDrillholeGeometry(jaw, &pathPtr).ThrowIfError();
            jaw.UpdateMemoryPressure();
            return pathPtr.ToManaged(true);

        }
        /// <summary>
        /// Produces two new meshes from the input mesh. The result is (lower, upper), the opposite
        /// of the order used by both other separation methods.
        /// </summary>
        public static unsafe ValueTuple<MeshHandle, MeshHandle> JawSeparate(MeshHandle mesh, double[] spline, double[] arcEndpoints, double[] arcControlPoints, double[] parameters)
        {
            void* outLowerMeshPtr, outUpperMeshPtr;
            using (var t = new ScopeTracer())
                fixed (double* inSplinePtr = spline)
                fixed (double* arcEndpointsPtr = arcEndpoints)
                fixed (double* arcControlPointsPtr = arcControlPoints)
                fixed (double* parametersPtr = parameters)
                    JawSeparate(mesh, spline.ToUnmanaged(inSplinePtr, 3),
                        arcEndpoints.ToUnmanaged(arcEndpointsPtr, 3),
                        arcControlPoints.ToUnmanaged(arcControlPointsPtr, 3),
                        parameters.ToUnmanaged(parametersPtr, 1),
                        &outLowerMeshPtr, &outUpperMeshPtr
                        ).ThrowIfError();
            return new ValueTuple<MeshHandle, MeshHandle>(new MeshHandle(outLowerMeshPtr), new MeshHandle(outUpperMeshPtr));
        }
        #endregion
    }

}
