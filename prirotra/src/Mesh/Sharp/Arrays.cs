using System;
using System.IO;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    /// <summary>
    /// contains a pointer to a native array. This avoids any data marshalling with managed structs.
    /// Do not forget to call <see cref="ArrayExtensions.Delete(prirotra.Mesh.Sharp.UnmanagedArray_int)"/> to free the native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct UnmanagedArray_int : IUnmanagedArray<int>
    {
        /// <summary>
        /// pointer to the native array
        /// </summary>
        public int* data;

        /// <summary>
        /// length of data / itemDimension
        /// </summary>
        public int itemCount;

        /// <summary>
        /// element sum per item
        /// </summary>
        public int itemDimension;

        internal UnmanagedArray_int(int* pData, int pItemCount, int pItemDimension)
        {
            data = pData;
            itemCount = pItemCount;
            itemDimension = pItemDimension;
        }

        /// <summary>
        /// The pointer is not owned exclusively; copies of the struct share it, so only one of them
        /// may be deleted.
        /// </summary>
        public int* Data
        {
            get => data;
            set => data = value;
        }

        /// <summary>
        /// Widened to long before multiplying, so large counts do not overflow int.
        /// </summary>
        public long DataLength => (long) itemCount * itemDimension;
    }

    /// <summary>
    /// contains a pointer to a native array. This avoids any data marshalling with managed structs.
    /// Do not forget to call <see cref="ArrayExtensions.Delete(prirotra.Mesh.Sharp.UnmanagedArray_double)"/> to free the native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct UnmanagedArray_double : IUnmanagedArray<double>
    {
        /// <summary>
        /// pointer to the native array
        /// </summary>
        public double* data;

        /// <summary>
        /// length of data / itemDimension
        /// </summary>
        public int itemCount;

        /// <summary>
        /// element sum per item
        /// </summary>
        public int itemDimension;

        internal UnmanagedArray_double(double* pData, int pItemCount, int pItemDimension)
        {
            data = pData;
            itemCount = pItemCount;
            itemDimension = pItemDimension;
        }

        public double* Data
        {
            get => data;
            set => data = value;
        }

        public long DataLength => (long) itemCount * itemDimension;
    }

    /// <summary>
    /// contains a pointer to a native array. This avoids any data marshalling with managed structs.
    /// Do not forget to call <see cref="ArrayExtensions.Delete(UnmanagedBuffer)"/> to free the native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct UnmanagedBuffer : IUnmanagedArray<byte>
    {
        private byte* data;
        private long length;

        /// <summary>
        /// pointer to the native array
        /// </summary>
        /// <param name="data"></param>
        /// <param name="length">length of data / itemDimension</param>
        public UnmanagedBuffer(byte* data, long length)
        {
            this.data = data;
            this.length = length;
        }

        public long DataLength => length;

        public byte* Data
        {
            get => data;
            set => data = value;
        }
    }

    /// <summary>
    /// provide common methods for array handling
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Only arrays allocated by the native library may be passed here; arrays that wrap pinned
        /// managed memory from ToUnmanaged must not be.
        /// </summary>
        [DllImport("at2meshdll.dll", EntryPoint = "DeleteOutputArrayInt", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Delete(this UnmanagedArray_int p);

        [DllImport("at2meshdll.dll", EntryPoint = "DeleteOutputArrayFloat", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Delete(this UnmanagedArray_double p);

        [DllImport("at2meshdll.dll", EntryPoint = "DeleteBuffer", CallingConvention = CallingConvention.Cdecl)]
        public static extern Result Delete(this UnmanagedBuffer p);

        public static void StoreToFile(this int[] array, string filePath)
        {
            using (var binaryFile = new BinaryWriter(new FileStream(filePath, FileMode.Create)))
            {
                // File layout: an int64 element count, followed by the raw elements in
                // little-endian order.
                binaryFile.Write((long) array.Length);

                foreach (var t in array)
                {
                    binaryFile.Write(t);
                }
            }
        }

        public static void StoreToFile(this double[] array, string filePath)
        {
            using (var binaryFile = new BinaryWriter(new FileStream(filePath, FileMode.Create)))
            {
                binaryFile.Write((long) array.Length);

                foreach (var t in array)
                {
                    binaryFile.Write(t);
                }
            }
        }

        /// <summary>
        /// Converts a pinned managed int array to an unmanaged UnmanagedArray_int structure.
        /// Free unmanaged pointer by using <see cref="Delete(UnmanagedArray_int)"/>
        /// </summary>
        public static unsafe UnmanagedArray_int ToUnmanaged(this int[] source, int* pinned, int itemDimension = 1)
        {
            // Integer division drops any trailing partial item, e.g. 10 values with dimension 3
            // give 3 items and DataLength 9.
            return new UnmanagedArray_int(pinned, source.Length / itemDimension, itemDimension);
        }

        /// <summary>
        /// Converts a pinned managed double array to an unmanaged UnmanagedArray_double structure.
        /// Free unmanaged pointer by using <see cref="Delete(UnmanagedArray_double)"/>
        /// </summary>
        public static unsafe UnmanagedArray_double ToUnmanaged(this double[] source, double* pinned,
            int itemDimension = 1)
        {
            return new UnmanagedArray_double(pinned, source.Length / itemDimension, itemDimension);
        }

        /// <summary>
        /// Converts an unmanaged array to a managed float array.
        /// </summary>
        public static unsafe float[] ToManagedFloats(this UnmanagedArray_double array)
        {
            Preconditions.Require(array.data != null, "valid data pointer");

            // The result has itemCount * itemDimension elements, and each double is narrowed to
            // float.
            var managed = new float[array.DataLength];

            for (long i = 0; i < managed.Length; i++)
                managed[i] = (float) array.data[i];

            return managed;
        }

        /// <summary>
        /// Converts an unmanaged array to a managed array. Deletes the unmanaged instance depending on <paramref name="dispose"/>
        /// </summary>
        public static unsafe double[] ToManaged(this UnmanagedArray_double array, bool dispose = true)
        {
            Preconditions.Require(array.Data != null, "valid data pointer");

            var managed = new double[array.DataLength];

            Marshal.Copy((IntPtr) array.Data, managed, 0, managed.Length);

            // A failed delete is only traced, and the copied data is still returned.
            if (dispose)
                try
                {
                    array.Delete().ThrowIfError();
                }
                catch (Exception e)
                {
                    e.TraceErrorException();
                }

            return managed;
        }

        /// <summary>
        /// Converts an unmanaged array to a managed array. Deletes the unmanaged instance depending on <paramref name="dispose"/>
        /// </summary>
        public static unsafe int[] ToManaged(this UnmanagedArray_int array, bool dispose = true)
        {
            Preconditions.Require(array.Data != null, "valid data pointer");

            var managed = new int[array.DataLength];

            Marshal.Copy((IntPtr) array.Data, managed, 0, managed.Length);

            if (dispose)
                try
                {
                    array.Delete().ThrowIfError();
                }
                catch (Exception e)
                {
                    e.TraceErrorException();
                }

            return managed;
        }

        /// <summary>
        /// Converts an unmanaged array to a managed array. Deletes the unmanaged instance depending on <paramref name="dispose"/>
        /// </summary>
        public static unsafe byte[] ToManaged(this UnmanagedBuffer array, bool dispose = true)
        {
            Preconditions.Require(array.Data != null, "valid data pointer");

            var managed = new byte[array.DataLength];

            Marshal.Copy((IntPtr) array.Data, managed, 0, managed.Length);

            if (dispose)
                try
                {
                    array.Delete().ThrowIfError();
                }
                catch (Exception e)
                {
                    e.TraceErrorException();
                }

            return managed;
        }
    }
}
