/*
 * Holds the managed views of native arrays and helpers that move data between them and managed
 * arrays. Array_float and Array_int mirror the native layout of pointer, item count and item
 * dimension, and free native-allocated data through the library on Dispose. ArrayExtensions copies
 * contents out or in through the raw pointer. Component splits a flat index list into groups using
 * a sizes list. Constants name the native library and a 4x4 identity matrix.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public class Component
    {
        public int[] Indices;

        public Component(int size)
        {
            Indices = new int[size];
        }

        public Component(int[] indices)
        {
            Indices = indices;
        }
        
        /// <summary>
        /// Reads sizes[i] indices for each component from one flat list, using a shared cursor k.
        /// For example, sizes [2, 3] and indices [5, 6, 7, 8, 9] give [5, 6] and [7, 8, 9]. Require
        /// fires when the sizes sum past the index count, and leftover indices are ignored.
        /// </summary>
        public static unsafe Component[] FromIndicesAndSizes(Array_int indices, Array_int sizes)
        {
            int k = 0;
            var result = new Component[sizes.item_count];
            for (int i = 0; i < result.Length; i++)
            {
                Component c = new Component(sizes.item_data[i]);

                for (int j = 0; j < c.Indices.Length; j++)
                {
                    ErrorHandling.Require(k < indices.item_count, "index iterator is in bounds");
                    c.Indices[j] = indices.item_data[k];
                    k++;
                }

                result[i] = c;
            }

            return result;
        }
    }

    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies Length scalars, which is count times dimension, so a 2-item array of dimension 3
        /// yields 6 values.
        /// </summary>
        public static unsafe T[] ToSafe<T>(this IArray<T> p) where T : unmanaged
        {
            var t = p.Data;
            var length = p.Length;
            
            var arr = new T[length];
            for (int i = 0; i < length; i++)
            {
                arr[i] = t[i];
            }

            return arr;
        }
        
        /// <summary>
        /// The finally frees the native memory even if the copy throws, so use this only on arrays
        /// the library allocated.
        /// </summary>
        public static T[] ToSafeAndDispose<T>(this IArray<T> p) where T : unmanaged
        {
            try
            {
                return p.ToSafe();
            }
            finally
            {
                p.Dispose();
            }
        }

        /// <summary>
        /// Writes target.Length values, so source must be at least that long; any extra source
        /// elements are ignored.
        /// </summary>
        public static unsafe void SetFromSafe<T>(this IArray<T> target, T[] source) where T : unmanaged
        {
            var p = target.Data;
            var length = target.Length;
            
            for (int i = 0; i < length; ++i)
            {
                p[i] = source[i];
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Array_float: IArray<float>
    {
        public float* item_data;
        public int item_count;
        public int item_dimension;

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?DeleteOutputArrayFloat32@at2mdll@@YAXU?$OutputArray@M@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteOutputArrayFloat(Array_float p);

        /// <summary>
        /// Count uses integer division: 16 floats with dimension 4 give 4 items, and 10 floats with
        /// dimension 3 give 3 items, with the last float dropped from Length.
        /// </summary>
        public Array_float(float* dataFixed, int dataLength, int itemDimension = 1)
        {
            item_data = dataFixed;
            item_dimension = itemDimension;
            item_count = dataLength / itemDimension;
        }

        /// <summary>
        /// Counts total scalars rather than items, multiplied in int and then widened to long.
        /// </summary>
        public long Length => item_count * item_dimension;

        public float* Data => item_data;

        /// <summary>
        /// For library-filled arrays only. As a struct, clearing item_data affects only this copy.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ErrorHandling.Require(item_data != null, "item_data not null");
                DeleteOutputArrayFloat(this);
                item_data = null;
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Array_int: IArray<int>
    {
        public int* item_data;
        public int item_count;
        public int item_dimension;

        [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?DeleteOutputArrayInt32@at2mdll@@YAXU?$OutputArray@H@1@@Z", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteOutputArrayInt(Array_int p);

        public Array_int(int* dataFixed, int dataLength, int itemDimension = 1)
        {
            item_data = dataFixed;
            item_dimension = itemDimension;
            item_count = dataLength / itemDimension;
        }

        public long Length => item_count * item_dimension;

        public int* Data => item_data;

        public void Dispose()
        {
            try
            {
                ErrorHandling.Require(item_data != null, "item_data not null");
                DeleteOutputArrayInt(this);
                item_data = null;
            }
            catch (Exception e)
            {
                ErrorHandling.DealMessageError(e);
            }
        }
    }

    /// <summary>
    /// LIBRARY_NAME is used by every DllImport here, and IDENTITY_MATRIX is the same array instance
    /// as the public one.
    /// </summary>
    internal class Constants
    {
        public const string LIBRARY_NAME = "at2meshdll.dll";
        public static readonly float[] IDENTITY_MATRIX = ConstantsPublic.IDENTITY_MATRIX;
    }
    
    public class ConstantsPublic
    {
        /// <summary>
        /// Sixteen floats, which the boolean wrapper reads as 4 items of 4. The contents are shared
        /// and can be written.
        /// </summary>
        public static readonly float[] IDENTITY_MATRIX =
        {
            1, 0, 0, 0, 
            0, 1, 0, 0, 
            0, 0, 1, 0,
            0, 0, 0, 1,
        };
    }
}
