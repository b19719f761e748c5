/*
 * Carries a mesh to output with its name, an optional transform (default null) and a format string
 * (default "obj").
 */
namespace prirotra.Mesh.Sharp
{
    public class MeshOutputEventArgs
    {
        public MeshOutputEventArgs(MeshHandle mesh, string name, float[] transform = null, string format = "obj")
        {
            Mesh = mesh;
            Transform = transform;
            Name = name;
            Format = format;
        }

        public MeshHandle Mesh { get; }

        public float[] Transform { get; }

        public string Name { get; }
        
        public string Format { get; }
    }
}
