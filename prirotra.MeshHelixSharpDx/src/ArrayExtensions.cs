/*
 * Copies flat native arrays into SharpDX vectors and HelixToolkit collections. Each array holds
 * item_count items of item_dimension values. Each collection is resized to the needed length when
 * it differs, then filled in order, element by element, with pointer or index reads.
 */
using HelixToolkit.SharpDX.Core;
using SharpDX;

using prirotra.DotNet;
using prirotra.Mesh.Sharp;

namespace prirotra.MeshHelixSharpDx
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Reads the three floats starting at index*3, so index 2 reads item_data[6], [7] and [8].
        /// </summary>
        public static unsafe Vector3 Vector3At(this Array_float p, int index)
        {
            ErrorHandling.Require(p.item_dimension == 3, "item dimension is 3");
            ErrorHandling.Require((0 <= index && index < p.item_count), "index valid");
            return new Vector3(p.item_data[index*3], p.item_data[index*3+1], p.item_data[index*3+2]);
        }
        public static unsafe void SetFromFloatArray(this Vector3Collection p, Array_float pArray)
        {
            if (p.Count != pArray.item_count)
            {
                p.Resize(pArray.item_count);
            }

            var _ptr = pArray.item_data;
            for (int i=0; i< p.Count; i++)
            {
                // Arguments are evaluated left to right, so the three post-increments give x, y
                // and z in order and move the pointer on by one item.
                p[i] = new Vector3(*_ptr++, *_ptr++, *_ptr++);
                
            }
        }
        public static unsafe void SetFromIntArray(this IntCollection p, Array_int pArray)
        {
            // Indices are copied flat, so 4 triangles of dimension 3 give 12 ints.
            var _count = pArray.item_count * pArray.item_dimension;
            if (p.Count != _count)
            {
                p.Resize(_count);
            }
            
            for (int i = 0; i < p.Count; i++)
            {
                p[i] = pArray.item_data[i];
            }
        }

    }

    
}
