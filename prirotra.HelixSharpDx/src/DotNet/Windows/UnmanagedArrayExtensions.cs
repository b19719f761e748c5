/*
 * Copies native double and int arrays into HelixToolkit collections, resizing each target to the
 * source length first. Doubles are read through a raw pointer in consecutive groups per item and
 * narrowed to float, while ints are copied in one block.
 */
using System;
using prirotra.Mesh.Sharp;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace  prirotra.DotNet.Windows
{
    public static class UnmanagedArrayExtensions
    {
        public static unsafe void ToHelixSharpDx(this UnmanagedArray_double source, Vector3Collection target)
        {
            target.Resize(source.itemCount, true);
            if (target.Count <= 0)
                return;
            var pSource = source.data;
            // Reads three doubles per item; C# evaluates arguments left to right, so the pointer
            // yields X, Y, Z in order, and two items consume six doubles.
            for (int i = 0; i < target.Count; i++)
                target[i] = new Vector3((float)*(pSource++), (float)*(pSource++), (float)*(pSource++));
        }

        public static unsafe void ToHelixSharpDx(this UnmanagedArray_double source, HelixToolkit.SharpDX.Core.Color4Collection target)
        {
            target.Resize(source.itemCount, true);
            if (target.Count <= 0)
                return;
            // Four components per item are read as RGBA; otherwise three are read and alpha is set
            // to 1.
            var isColor = source.itemDimension == 4;
            var pSource = source.data;
            if (isColor)
                for (int i = 0; i < target.Count; i++)
                    target[i] = new Color4((float)*(pSource++), (float)*(pSource++), (float)*(pSource++),
                        (float)*(pSource++));
            else
                for (int i = 0; i < target.Count; i++)
                    target[i] = new Color4((float)*(pSource++), (float)*(pSource++), (float)*(pSource++), 1.0f);
        }

        public static unsafe void ToHelixSharpDx(this UnmanagedArray_int array, IntCollection target)
        {
            int itemCount = (int) array.DataLength;
            target.Resize(itemCount, true);
            if (itemCount <= 0)
                return;

            // Marshal.Copy writes straight into the backing array, so the Resize above must leave
            // it at least itemCount long; this overload sizes by DataLength, not itemCount.
            var arm = target.GetInternalArray();
            System.Runtime.InteropServices.Marshal.Copy((IntPtr) array.data, arm, 0, itemCount);
        }
    }
}
