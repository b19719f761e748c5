/*
 * Describes a byte block by pointer and length in the native struct layout. Dispose frees the
 * block through the library's DeleteBuffer.
 */
using System;
using System.Runtime.InteropServices;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct Buffer : IArray<byte>
        {
            private byte* data;
            private long length;

            [DllImport(Constants.LIBRARY_NAME, EntryPoint = "?DeleteBuffer@at2mdll@@YAXUBuffer@1@@Z", CallingConvention = CallingConvention.Cdecl)]
            public static extern void DeleteBuffer(Buffer buffer);

            public Buffer(byte* data, long length)
            {
                this.data = data;
                this.length = length;
            }
            
            public long Length => length;

            public byte* Data => data;

            /// <summary>
            /// A null pointer means the buffer was never filled or was already freed, and then
            /// Dispose does nothing. The finally clears the pointer even when deletion throws, but
            /// being a struct, only this copy is cleared.
            /// </summary>
            public void Dispose()
            {
                if (data == null) return;
                try
                {
                    DeleteBuffer(this);
                }
                catch (Exception e)
                {
                    ErrorHandling.DealMessageError(e);
                }
                finally
                {
                    data = null;
                }
            }
        }
}
