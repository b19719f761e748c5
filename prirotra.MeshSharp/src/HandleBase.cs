/*
 * Base for native object handles: it stores the pointer as an IntPtr with a delete action and
 * converts back to a raw pointer, mapping a null handle to a null pointer.
 */
using System;
using prirotra.DotNet;

namespace prirotra.Mesh.Sharp
{
    public class HandleBase : UnmanagedWrapper<IntPtr>
    {
        public unsafe HandleBase(void* p, Action<IntPtr> deleteAction)
            : base(new IntPtr(p), deleteAction)
        {
        }

        public static unsafe explicit operator void*(HandleBase p)
        {
            return p is null ? null : p.Value.ToPointer();
        }
    }
}
