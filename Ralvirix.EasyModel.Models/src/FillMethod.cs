/*
 * Defines a fill method as a display name plus the persistent address it proposes; the solid
 * variant uses the catalogue's solid text and the address solid.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using Ralvirix.Environment.Models;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
    public class FillMethod : NamedBase, IProposesPersistentAdress
    {
        public string ProposedPersistentAdress { get; }

        public FillMethod(string name, string proposedPersistentAdress)
        {
            Name = name;
            ProposedPersistentAdress = proposedPersistentAdress;
        }
    }

    public class FillMethod_Solid : FillMethod
    {
        public FillMethod_Solid() : base(CatalogueTexts.FillMethod_Solid, "solid")
        {
        }
    }
}
