/*
 * Double articulator pin attachment whose geometry merges two round holders and four pins, each
 * placed on its own jaw bone.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using HelixToolkit.SharpDX.Core;
using System.Linq;
using prirotra.Mesh.Sharp;
using Ralvirix.Models.Data;
using SharpDX;
using Helix = HelixToolkit.SharpDX.Core;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_ArticulatorPins_Double : Attachment_ArticulatorPins_Double_Base
    {
        /// <summary>
        /// The holder Radius of 10 is replaced by half of BaseWidth in GeneratePhysical.
        /// </summary>
        protected override AttachmentHolderBase[] Holders { get; } =
            new AttachmentHolderBase[]
            {
                new HolderRoundOneDirection {JawBoneTypeId = 0, Radius = 10}, new HolderRoundOneDirection {JawBoneTypeId = 1, Radius = 10}
            };

        protected override PhysicalGeometry GeneratePhysical()
        {
            if (InOrder == null) return null;

            // The Y of the local position is forced to zero, in line with the locked Y
            // positioning.
            var posel = PoseLocal;
            posel.Position.Y = 0;
            PoseLocal = posel;

            var identityPose = SharpDxPose.Default;
            var builder = new MeshBuilder(false, false, false);

            // Each holder gets half of BaseWidth as its radius (16 gives 8), is posed at its
            // bone's base pose, and is lengthened to the farthest ray hit on that bone plus the
            // margin; its mesh is then transformed by that pose and appended.
            foreach (var z in Holders.CastSelect<HolderRoundOneDirection>())
            {
                z.Radius = (float)BaseWidth * 0.5f;
                z.PoseLocal = identityPose + InJaw.Bones[z.JawBoneTypeId].BasePose;
                z.Length = DetermineLengthForFullOverlap(z);
                var mat = z.PoseLocal.ToMatrix();
                builder.Append(z.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, mat)).ToList(),
                    z.Physical.Geometry.Indices);
            }

            for (var i = 0; i < Pins.Length; i++)
            {
                var z = Pins[i];
                // Pins 0 and 1 sit at +X and pins 2 and 3 at -X, each offset by PinsSpacing/2 +
                // 2.5; the default spacing of 2.5 gives ±3.75, so each bone gets one pin on each
                // side.
                z.PoseLocal = identityPose + InJaw.Bones[z.JawBoneTypeId].BasePose + new SharpDxPose(Vector3.UnitX * (i < 2 ? 1 : -1) * ((float)PinsSpacing * 0.5f + 2.5f), Quaternion.Identity);
                var mat = z.PoseLocal.ToMatrix();
                builder.Append(z.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, mat)).ToList(),
                    z.Physical.Geometry.Indices);
            }

            var result = builder.ToMeshGeometry3D();
            return new PhysicalGeometry(result);
        }
    }
}
