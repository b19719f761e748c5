using prirotra.Mesh.Sharp;
using Prism.Events;
using System.Linq.Expressions;


namespace Ralvirix.EasyModel.Models
{
    /// <summary>
    /// instantiation at the root node, subscribe via conversation handle to get in touch with handles (assumed mesh-index-span has FORMAT_ufvv)
    /// </summary>
    public class DebugOutputMeshEvent : PubSubEvent<MeshOutputEventArgs>
    {
    }
}
