/*
 * Holds managed types around meshes: event arguments that describe a mesh to output, and
 * Component, which splits a flat native index list into per-component index arrays.
 */
using SharpDX;
using System.Runtime.CompilerServices;
using prirotra.DotNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using CSD = System.Diagnostics;

namespace prirotra.Mesh.Sharp
{
	public class MeshOutputEventArgs
	{
		public MeshOutputEventArgs(
			MeshHandle mesh,
			string name,
			double[] transform = null,
			string format = "obj")
		{
			Mesh = mesh;
			Transform = transform;
			Name = name;
			Format = format;
		}
		public MeshHandle
			Mesh
		{ get; }
		public double[]
			Transform
		{ get; }
		public string
			Name
		{ get; }
		public string
			Format
		{ get; }
	}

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
		/// The sizes give each component's length in order. For example, sizes [2, 3] with indices
		/// [4, 5, 6, 7, 8] give {4, 5} and {6, 7, 8}. The precondition fails if the sizes add up to
		/// more than the index count, and indices past the total are ignored.
		/// </summary>
		public static unsafe Component[]
			FromIndicesAndSizes(
				UnmanagedArray_int indices, 
				UnmanagedArray_int sizes
			)
		{
			var i = 0;
			var outComponents = new Component[sizes.itemCount];
			for (int j = 0; j < outComponents.Length; j++)
			{
				var c = new Component(sizes.data[j]);
				for (int k = 0; k < c.Indices.Length; k++)
				{
					Preconditions.Require(i < indices.itemCount, "index iterator is in bounds");
					c.Indices[k] = indices.data[i];
					i++;
				}
				outComponents[j] = c;
			}
			return outComponents;
		}
	}
}
