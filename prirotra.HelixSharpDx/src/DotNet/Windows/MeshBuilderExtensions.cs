/*
 * Appends a cube to a mesh builder, then rescales only the new cube's vertices.
 */
using SharpDX;
using HelixToolkit.SharpDX.Core;

namespace prirotra.DotNet.Windows
{
    public static class MeshBuilderExtensions
    {
        public static void AddCubeCentered(this HelixToolkit.SharpDX.Core.MeshBuilder builder)
        {
            builder.AddCube(BoxFaces.All);
            // AddCube adds 24 positions (4 per face), so the last 24 are the new cube; p*2-1 maps
            // 0 to -1, 0.5 to 0 and 1 to 1.
            for (int i = builder.Positions.Count - 24; i < builder.Positions.Count; i++)
            {
                builder.Positions[i] = builder.Positions[i] * 2f - Vector3.One;
            }
        }
    }
}
