/*
 * Runs boolean operations between two native triangle meshes, each placed by its own transform
 * array. The general Compute takes a pair of flag masks chosen from the OPERATION_ tuples and
 * returns one result mesh. The older overload fills four results at once into a Cache. Both turn
 * any exception into Failed, which carries the inputs. The union helper falls back to
 * concatenating the transformed meshes when the boolean throws. Parameters bundles the two meshes,
 * their matrices and a tolerance, and uses identity matrices when transforms are omitted.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public static class BooleanOperations
    {
        /// <summary>
        /// These are single-bit flags, combined by OR into the masks below; for example,
        /// SURFACE_OUT_A | SURFACE_IN_B is 2 | 8 = 10.
        /// </summary>
        public static uint SURFACE_IN_A          = 1;
        public static uint SURFACE_OUT_A         = 2;
        public static uint SURFACE_ON_A          = 4;
        public static uint SURFACE_IN_B          = 8;
        public static uint SURFACE_OUT_B         = 16;
        public static uint SURFACE_ON_B          = 32;
        /// <summary>
        /// Compute reads each tuple by position as (select, invert), so the names a and b do not
        /// matter. For the difference, select = 2 | 8 = 10 and invert = 8, so the B-inside parts
        /// appear in both masks.
        /// </summary>
        public static (uint a, uint b) OPERATION_DIFFERENCE_A_MINUS_B = (SURFACE_OUT_A | SURFACE_IN_B, SURFACE_IN_B);
        public static (uint a, uint b) OPERATION_INTERSECTION         = (SURFACE_IN_A | SURFACE_IN_B | SURFACE_ON_A | SURFACE_ON_B, 0);
        public static (uint a, uint b) OPERATION_UNION                = (SURFACE_OUT_A | SURFACE_OUT_B | SURFACE_ON_A | SURFACE_ON_B, 0);
        public static (uint a, uint b) OPERATION_PUNCH_A_MINUS_B      = (SURFACE_OUT_A, 0);
        
        /// <summary>
        /// This native entry point takes the select and invert masks and writes one new mesh
        /// pointer to out_result.
        /// </summary>
        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?TriangleMeshComputeBoolean@at2mdll@@YAXPEAXU?$Array@M@1@01MIIPEAPEAX@Z", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void TriangleMeshComputeBoolean(void* in_mesh_a, Array_float in_matrix_a, void* in_mesh_b, Array_float in_matrix_b, float in_tolerance, uint in_select, uint in_invert, void** out_result);
        
        /// <summary>
        /// This native variant writes four result pointers in one call: union, intersection and
        /// both differences.
        /// </summary>
        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?TriangleMeshComputeBoolean@at2mdll@@YAXPEAXU?$Array@M@1@01MPEAPEAX222@Z", CallingConvention = CallingConvention.Cdecl)]
        [Obsolete("we won't extract all possible variations in the future")]
        public static unsafe extern void TriangleMeshComputeBoolean(void* in_mesh_a, Array_float in_matrix_a, void* in_mesh_b, Array_float in_matrix_b, float in_tolerance, void** out_union, void** out_intersection, void** out_difference_ab, void** out_difference_ba);

        
        /// <summary>
        /// Both matrices are pinned so the native side reads them in place. Each is passed with
        /// item dimension 4, so a 16-float matrix becomes 4 items. A null matrix throws at .Length
        /// and comes back as Failed.
        /// </summary>
        public static unsafe MeshHandle Compute((uint select, uint invert) operation, Parameters parameters)
        {
            try
            {
                void* result = null;
                fixed (float* a = parameters.matrixA, b = parameters.matrixB)
                {
                    TriangleMeshComputeBoolean((void*)parameters.meshA, new Array_float(a, parameters.matrixA.Length, 4), (void*)parameters.meshB, new Array_float(b, parameters.matrixB.Length, 4), parameters.tolerance, operation.select, operation.invert, &result);
                    // The memory pressure of both inputs is refreshed after the native call
                    // returns.
                    parameters.meshA.UpdateMemoryPressure();
                    parameters.meshB.UpdateMemoryPressure();
                    // The new MeshHandle owns the result pointer the native call wrote.
                    return new MeshHandle(result);
                }
            }
            catch (Exception)
            {
                // Failed carries the inputs and the operation name, so callers can see which
                // meshes were involved.
                throw new Failed(parameters, "compute");
            }
        }

        [Obsolete("we won't extract all possible variations in the future")]
        public static unsafe Cache Compute(Parameters parameters)
        {
            try
            {
                void* result1 = null;
                void* result2 = null;
                void* result3 = null;
                void* result4 = null;
                fixed (float* a = parameters.matrixA, b = parameters.matrixB)
                {
                    TriangleMeshComputeBoolean((void*)parameters.meshA, new Array_float(a, parameters.matrixA.Length, 4), (void*)parameters.meshB, new Array_float(b, parameters.matrixB.Length, 4), parameters.tolerance, &result1, &result2, &result3, &result4);
                    return new Cache(result1, result2, result3, result4);
                }
            }
            catch (Exception)
            {
            	throw new Failed(parameters, "compute");
            }
        }
        
        [Obsolete("use generalized Compute()")]
        public static MeshHandle TriangleMeshBooleanDifference(Parameters parameters)
        {
            return Compute(OPERATION_DIFFERENCE_A_MINUS_B, parameters);
        }

        [Obsolete("use generalized Compute()")]
        public static MeshHandle TriangleMeshBooleanUnion(Parameters parameters)
        {
            return Compute(OPERATION_UNION, parameters);
        }
        
        /// <summary>
        /// Returns (union, 0) when the boolean succeeds. On any exception it logs through
        /// DealMessageInfo and returns (combined, 1), where combined joins both transformed meshes
        /// without a boolean step.
        /// </summary>
        public static (MeshHandle, int) TriangleMeshBooleanUnionOrCombine(Parameters parameters)
        {
            try
            {
                return (Compute(OPERATION_UNION, parameters), 0);
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageInfo(e);
            }
            {
                var meshA = parameters.meshA.Transformed(parameters.matrixA);
                var meshB = parameters.meshB.Transformed(parameters.matrixB);
                var result =  Mesh.CombineTriangleMeshes(meshA, meshB);
                return (result, 1);
            }
        }

        
        [Obsolete("use generalized Compute()")]
        public static MeshHandle TriangleMeshBooleanIntersection(Parameters parameters)
        {
            return Compute(OPERATION_INTERSECTION, parameters);
        }

        [Obsolete("we won't extract all possible variations in the future")]
        public class Cache
        {
            public unsafe Cache(void* union, void* intersection, void* differenceAminusB, void* differenceBminusA)
            {
                this.Union              = new MeshHandle(union);
                this.Intersection       = new MeshHandle(intersection);
                this.DifferenceAminusB  = new MeshHandle(differenceAminusB);
                this.DifferenceBminusA  = new MeshHandle(differenceBminusA);
            }
            
            public MeshHandle Union { get; }
            public MeshHandle Intersection { get; }
            public MeshHandle DifferenceAminusB { get; }
            public MeshHandle DifferenceBminusA { get; }
        }

        /// <summary>
        /// Raised by both Compute overloads in place of whatever exception occurred.
        /// </summary>
        public class Failed : Exception
        {
            public Parameters Parameters { get; }

            public string OpName { get; }

            public Failed(Parameters parameters, string opName)
            {
                Parameters = parameters;
                OpName = opName;
            }
        }

        /// <summary>
        /// A struct, so copies share the same mesh handles and matrix arrays.
        /// </summary>
        public struct Parameters
        {
            public Parameters(MeshHandle meshA, float[] matrixA, MeshHandle meshB, float[] matrixB, float tolerance)
            {
                this.meshA = meshA;
                this.matrixA = matrixA;
                this.meshB = meshB;
                this.matrixB = matrixB;
                this.tolerance = tolerance;
            }
        
            /// <summary>
            /// Only B is transformed here, and A gets the shared identity array.
            /// </summary>
            public Parameters(MeshHandle meshA, MeshHandle meshB, float[] matrixB, float tolerance)
            {
                this.meshA = meshA;
                // This is the shared ConstantsPublic array itself, so writing into matrixA would
                // change the default for every user.
                this.matrixA = ConstantsPublic.IDENTITY_MATRIX;
                this.meshB = meshB;
                this.matrixB = matrixB;
                this.tolerance = tolerance;
            }

            public Parameters(MeshHandle meshA, MeshHandle meshB, float tolerance)
            {
                this.meshA = meshA;
                this.matrixA = ConstantsPublic.IDENTITY_MATRIX;
                this.meshB = meshB;
                this.matrixB = ConstantsPublic.IDENTITY_MATRIX;
                this.tolerance = tolerance;
            }
            public MeshHandle meshA;
            public float[] matrixA;
            public MeshHandle meshB;
            public float[] matrixB;
            public float tolerance;
        }
    }
}
