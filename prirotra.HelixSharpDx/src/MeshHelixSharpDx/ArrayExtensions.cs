/*
 * Bridges the native double and int arrays of the mesh library to SharpDX and Helix collections,
 * with a single-vertex read and obsolete forwarders.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace prirotra.MeshHelixSharpDx
{
    using System;
    using SharpDX;
    using HelixToolkit.SharpDX.Core;
    using prirotra.DotNet.Windows;
    using prirotra.Mesh.Sharp;

    public static class ArrayExtensions
    {
        /// <summary>
        /// Reads vertex index as three consecutive doubles starting at element index * 3, narrowed
        /// to float; index 2 reads elements 6, 7 and 8, so index must stay below the element count
        /// divided by three.
        /// </summary>
        public static unsafe Vector3 Vector3At(this UnmanagedArray_double p, int index)
        {
            var ascue = p.data + index * 3;
            return new Vector3(
                (float)*ascue++, 
                (float)*ascue++, 
                (float)*ascue++);
        }

        [Obsolete]
        public static void SetFrom(this Vector3Collection p, UnmanagedArray_double pArray) => pArray.ToHelixSharpDx(p);
        [Obsolete]
        public static void SetFrom(this Color4Collection p, UnmanagedArray_double array) => array.ToHelixSharpDx(p);
        [Obsolete]
        public static void SetFrom(this IntCollection p, UnmanagedArray_int array) => array.ToHelixSharpDx(p);
    }
}
