/*
 * Runs triangle-mesh boolean operations in the native library on two meshes, each placed by a
 * 16-value matrix, within a tolerance. The Boolean* extension methods build a Parameters value and
 * pass it, with a select and invert mask pair, to Compute. Compute pins the matrices, calls the
 * native function, wraps the result pointer in a MeshHandle and refreshes the inputs' memory
 * pressure. On any failure DealFail writes both inputs to DebugOutputFolderPath when it is set,
 * and the exception is then rethrown. The Cache overload gets union, intersection and both
 * differences from one native call. TriangleMeshBooleanUnionOrCombine falls back to plain
 * combination when the union fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using prirotra.DotNet;


namespace prirotra.Mesh.Sharp
{
	public static class  BooleanOperations
	{
		/// <summary>
		/// only for faults, not for auto un-transformed results
		/// </summary>
		public static String DebugOutputFolderPath = null;
		
		/// <summary>
		/// The six flags are separate bits (1, 2, 4, 8, 16, 32), so they can be ORed into masks.
		/// They must stay declared above the tuples, because static initializers run in textual
		/// order and a field declared later would still read as 0.
		/// </summary>
		static public uint SURFACE_IN_A = 0x0001;    // A surface inside B
		static public uint SURFACE_OUT_A = 0x0002;    // A surface outside B
		static public uint SURFACE_ON_A = 0x0004;    // A surface touching B
		static public uint SURFACE_IN_B = 0x0008;    // B surface inside A
		static public uint SURFACE_OUT_B = 0x0010;    // B surface outside A
		static public uint SURFACE_ON_B = 0x0020;    // B surface touching A

		/// <summary>
		/// Item1 is passed as in_select and Item2 as in_invert. Worked values: union selects
		/// 2|16|4|32 = 54, intersection 1|8|4|32 = 45, and difference selects 2|8 = 10 with 8 also
		/// in the invert mask. Punch selects only 2. The tuples are built once at type
		/// initialization, so reassigning a SURFACE_* field later leaves them unchanged.
		/// </summary>
		static public ValueTuple<uint, uint>
			OPERATION_DIFFERENCE_A_MINUS_B =
				new ValueTuple<uint, uint>(SURFACE_OUT_A | SURFACE_IN_B, SURFACE_IN_B),
			OPERATION_INTERSECTION =
				new ValueTuple<uint, uint>(SURFACE_IN_A | SURFACE_IN_B | SURFACE_ON_A | SURFACE_ON_B, 
				                0),
			OPERATION_UNION =
				new ValueTuple<uint, uint>(SURFACE_OUT_A | SURFACE_OUT_B | SURFACE_ON_A | SURFACE_ON_B, 
			                 0),
			OPERATION_PUNCH_A_MINUS_B =
				new ValueTuple<uint, uint>(SURFACE_OUT_A, 0);
	
		/// <summary>
		/// The result mesh pointer is written through out_result, and the returned Result is
		/// checked by the caller with ThrowIfError.
		/// </summary>
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result TriangleMeshComputeBoolean(void* in_mesh_a, UnmanagedArray_double in_matrix_a, void* in_mesh_b, UnmanagedArray_double in_matrix_b, double in_tolerance, UInt32 in_select, UInt32 in_invert, void** out_result);
	
		/// <summary>
		/// Writes each of the four result mesh pointers through its own out argument in one native
		/// call.
		/// </summary>
		[DllImport("at2meshdll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe Result TriangleMeshComputeBooleanCache(void* in_mesh_a, UnmanagedArray_double in_matrix_a, void* in_mesh_b, UnmanagedArray_double in_matrix_b, double in_tolerance, void** out_union, void** out_intersection, void** out_difference_ab, void** out_difference_ba);

		/// <summary>
		/// The receiver keeps an identity placement (matrixA), and other is placed by otherMatrix.
		/// A failure reaches the caller after the debug dump in Compute.
		/// </summary>
		public static MeshHandle
			BooleanDifference(this MeshHandle mesh, MeshHandle other, double[] otherMatrix, double tolerance)
			{
				return
					Compute(
						OPERATION_DIFFERENCE_A_MINUS_B, 
						new Parameters(
							meshA: mesh, 
							meshB: other, 
							matrixB: otherMatrix, 
							tolerance: tolerance)
					);
			}
		
		/// <summary>
		/// Follows the same path as BooleanDifference, but with the intersection masks.
		/// </summary>
		public static MeshHandle
			BooleanIntersection(this MeshHandle mesh, MeshHandle other, double[] otherMatrix, double tolerance)
			{
				return
					Compute(
						OPERATION_INTERSECTION, 
						new Parameters(
							meshA: mesh, 
							meshB: other, 
							matrixB: otherMatrix, 
							tolerance: tolerance));
			}
		
		public static MeshHandle
			BooleanUnion(this MeshHandle mesh, MeshHandle other, double[] otherMatrix, double tolerance)
			{
				return
					Compute(
						OPERATION_UNION, 
						new Parameters(
							meshA: mesh, 
							meshB: other, 
							matrixB: otherMatrix, 
							tolerance: tolerance));
			}
		

		static void DealFail(
			ValueTuple<uint, uint> operation,
			Parameters parameters)
		{
			// Without a folder nothing is written, but Compute still rethrows the caller's
			// exception.
			if(BooleanOperations.DebugOutputFolderPath == null)
				return;
			// A failure to create the folder is only logged; both stores below are still attempted
			// and fail on their own if the folder is missing.
			try
			{
				Directory.CreateDirectory(DebugOutputFolderPath);
			}
			catch(Exception e)
			{
				e.TraceErrorException();
			}
			var randomStr = System.Guid.NewGuid().ToString("N");
			// Example name for a union at tolerance 0.001: fail_ followed by 32 hex digits, then
			// _0.001_54_0. The invariant culture keeps the decimal separator a dot, and the Cache
			// overload gives names ending _0_0 because it passes (0, 0).
			var nameStr = $"fail_{randomStr}_{parameters.tolerance.ToString(CultureInfo.InvariantCulture)}_{operation.Item1}_{operation.Item2}";
						try
						{
							// Stored with its matrix as transformMatrix so the file keeps the
							// mesh together with the placement used in the call.
							parameters.meshA.StoreToFile(
								Path.Combine(DebugOutputFolderPath, nameStr + "_A.82msh"),
								transformMatrix: parameters.matrixA
								);
						}
						catch(Exception e)
						{
							e.TraceErrorException();
						}
						// This has its own try, so a failure writing mesh A does not prevent
						// writing mesh B.
						try
						{
							parameters.meshB.StoreToFile(
								Path.Combine(DebugOutputFolderPath, nameStr + "_B.82msh"),
								transformMatrix: parameters.matrixB
								);
						}
						catch(Exception e)
						{
							e.TraceErrorException();
						}
		}
		
	
		
		public static MeshHandle 
			Compute(ValueTuple<uint, uint> operation, Parameters parameters)
		{
			unsafe
			{
				try
				{
					void* outPtr = null;
					// The matrices are pinned only for the duration of the call. ThrowIfError
					// turns a nonzero code into an exception that reaches the catch below.
					using(var traceToken = new ScopeTracer("TriangleMeshComputeBoolean"))
					fixed(double* matrixAptr = parameters.matrixA)
					fixed(double* matrixBptr = parameters.matrixB)
					{
						TriangleMeshComputeBoolean(
							(void*)parameters.meshA, 
							parameters.matrixA.ToUnmanaged(matrixAptr, 4),
							(void*)parameters.meshB,
							parameters.matrixB.ToUnmanaged(matrixBptr, 4),
							parameters.tolerance,
							operation.Item1,
							operation.Item2,
							&outPtr
						).ThrowIfError();
					}
					// Memory pressure is refreshed for both inputs only after a successful call;
					// the result pointer is then wrapped in a new handle.
					parameters.meshA.UpdateMemoryPressure();
					parameters.meshB.UpdateMemoryPressure();
					return new MeshHandle(outPtr);
				}
				catch (Exception e)
				{
					// Any exception, native or managed, first dumps the inputs and is then
					// rethrown to the caller.
					DealFail(operation, parameters);
					throw e;
				}
			}
		}
		
		/// <summary>
		/// Carries the Parameters of a failed call; nothing shown here throws it.
		/// </summary>
		[Obsolete("boolean error handling is done in this library directly now")]
		public class Failed: Exception
		{
			public Parameters
				Parameters{ get; }
			/// <summary>
			/// only for auto removal
			/// </summary>
			public
				Failed(Parameters parameters, string message)
				: base(message)
			{
				Parameters = parameters;
			}
		}
		/// <summary>
		/// triangle mesh boolean operations resulting in composite meshes on fail
		/// </summary>
		public static (MeshHandle result, int code)
			TriangleMeshBooleanUnionOrCombine(Parameters parameters)
		{
			// Returns code 0 when the real union succeeds. On any exception the error is logged at
			// info level, and code 1 is returned with both meshes transformed by their matrices
			// and combined without a boolean. Exceptions from the fallback itself propagate.
			try
			{
				return
					(Compute(
						operation: BooleanOperations.OPERATION_UNION,
						parameters: parameters),
					0);
			}
			catch(Exception e)
			{
				e.TraceInfoException();
			}
			var ta = parameters.meshA.Transformed(matrix: parameters.matrixA);
			var tb = parameters.meshB.Transformed(matrix: parameters.matrixB);
			return (Mesh.CombineTriangleMeshes(ta, tb), 1);
		}
		/// <summary>
		/// Wraps the four result pointers of one cached boolean call, each in its own MeshHandle.
		/// </summary>
		public class Cache
		{
			public unsafe Cache(void* union, void* intersection, void* differenceAminusB, void* differenceBminusA)
			{
				unsafe
				{
					Union = new MeshHandle(union);
					Intersection = new MeshHandle(intersection);
					DifferenceAminusB = new MeshHandle(differenceAminusB);
					DifferenceBminusA = new MeshHandle(differenceBminusA);
				}
			}
			public MeshHandle
				Union{get;}
			public MeshHandle
				Intersection{get;}
			public MeshHandle
				DifferenceAminusB{get;}
			public MeshHandle
				DifferenceBminusA{get;}
		}
		/// <summary>
		/// The identity defaults are the shared ConstantsPublic array itself, not a copy, so
		/// writing into matrixA or matrixB of such a value changes the identity for every user.
		/// </summary>
		public struct Parameters
		{
			public MeshHandle meshA;
			public double[] matrixA;
			public MeshHandle meshB;
			public double[] matrixB;
			public double tolerance;

			/// <summary>
			/// full parameters
			/// </summary>
			public Parameters(MeshHandle meshA, double[] matrixA, MeshHandle meshB, double[] matrixB, double tolerance)
			{
				this.meshA = meshA;
				this.matrixA = matrixA;
				this.meshB = meshB;
				this.matrixB = matrixB;
				this.tolerance = tolerance;
			}

			/// <summary>
			/// without first mesh transformation
			/// </summary>
			public Parameters(MeshHandle meshA, MeshHandle meshB, double[] matrixB, double tolerance)
			{
				this.meshA = meshA;
				matrixA = Constants.IDENTITY_MATRIX;
				this.meshB = meshB;
				this.matrixB = matrixB;
				this.tolerance = tolerance;
			}
			/// <summary>
			/// without mesh transformations at all
			/// </summary>
			public Parameters(MeshHandle meshA, MeshHandle meshB, double tolerance)
			{
				this.meshA = meshA;
				matrixA = Constants.IDENTITY_MATRIX;
				this.meshB = meshB;
				matrixB = Constants.IDENTITY_MATRIX;
				this.tolerance = tolerance;
			}
		}

		/// <summary>
		/// Fills four result slots in one native call. On failure no Cache is built, DealFail dumps
		/// the inputs with operation (0, 0), and the exception is rethrown.
		/// </summary>
		public static
			unsafe
			Cache
			Compute(Parameters parameters)
		{
			try
			{
				void* union = null;
				void* intersection = null;
				void* differenceAminusB = null;
				void* differenceBminusA = null;
				
				using(var traceToken = new ScopeTracer("TriangleMeshComputeBooleanCache"))
				fixed(double* matrixAptr = parameters.matrixA)
				fixed(double* matrixBptr = parameters.matrixB)
				{
					TriangleMeshComputeBooleanCache(
						(void*)parameters.meshA, 
						parameters.matrixA.ToUnmanaged(matrixAptr, 4),
						(void*)parameters.meshB,
						parameters.matrixB.ToUnmanaged(matrixBptr, 4),
						parameters.tolerance,
						&union,
						&intersection,
						&differenceAminusB,
						&differenceBminusA
					).ThrowIfError();
				}
				return new Cache(union, intersection, differenceAminusB, differenceBminusA);
			}
			catch (Exception e)
			{
				DealFail((0, 0), parameters);
				throw e;
			}
		}
		
	}
}
