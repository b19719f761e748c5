/*
 * Builds one combined display mesh for a bar attachment made of two flat holders, one on jaw bone
 * id 0 and one on id 1, plus the pins from the base class. GeneratePhysical first forces the local
 * pose height to zero. It then places each holder at its bone's base pose, sets the holder radius
 * from BaseWidth and sizes its two sides with DetermineLengthForFullOverlap. Each part's vertices
 * are moved by its pose matrix and appended to one MeshBuilder. Pins are placed the same way,
 * shifted along X by PinsSpacing.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Ralvirix.Models.Data;
using System.Linq;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_Bar : Attachment_ArticulatorPins_Double_Base
    {
        public override bool CanChangePose => true;

        /// <summary>
        /// The holder ids 0 and 1 are used as indexes into InJaw.Bones in GeneratePhysical, so the
        /// jaw needs at least two bones.
        /// </summary>
        public Attachment_Bar()
        {
            var holders =
                new[]
                {
                    new HolderFlatTwoDirections { JawBoneTypeId = 0 },
                    new HolderFlatTwoDirections { JawBoneTypeId = 1 }
                };
            Holders = holders;
          
            Name = CatalogueTexts.AttachmentType_Articulator_Bar;
            BaseWidth.Min = 2.50001001358032227f;
            BaseWidth.Max = 10;
            BaseWidth.Value = 4;
        }

        protected override AttachmentHolderBase[] Holders { get; }
        protected override PhysicalGeometry GeneratePhysical()
        {
            // InJaw is read below to place every part, so without an order no geometry is
            // produced.
            if (InOrder is null)
            {
                return null;
            }

            // The pose is copied, edited and assigned back, so the zeroed Y goes through the
            // PoseLocal setter.
            var poseMovement = PoseLocal;
            poseMovement.Position.Y = 0;
            PoseLocal = poseMovement;
            var pose = SharpDxPose.Default;
            var meshBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder(false, false, false);
            var holders = Holders.CastSelect<HolderFlatTwoDirections>();
            foreach (var holder in holders)
            {
                holder.Radius = (float)BaseWidth;
                holder.PoseLocal = pose + InJaw.Bones[holder.JawBoneTypeId].BasePose;
                // The two lengths are probed in opposite directions, -π/2 for the right side and
                // +π/2 for the left.
                holder.LengthRight = DetermineLengthForFullOverlap(holder, -MathUtil.PiOverTwo);
                holder.LengthLeft = DetermineLengthForFullOverlap(holder, MathUtil.PiOverTwo);
                var matrix = holder.PoseLocal.ToMatrix();
                meshBuilder.Append
                (
                    holder.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, matrix)).ToList(),
                    holder.Physical.Geometry.Indices
                );
            }

            for (var pinIndex = 0; pinIndex < Pins.Length; pinIndex++)
            {
                var pin = Pins[pinIndex];
                // Pins 0 and 1 go to +X and later pins to -X, each at half the spacing plus 2.5;
                // with PinsSpacing 10 that is ±7.5.
                pin.PoseLocal = pose
                    + InJaw.Bones[pin.JawBoneTypeId].BasePose
                    + new SharpDxPose( Vector3.UnitX * (pinIndex < 2 ? 1 : -1) * ((float)PinsSpacing * 0.5f + 2.5f), Quaternion.Identity);
                var matrix = pin.PoseLocal.ToMatrix();
                meshBuilder.Append
                (
                    pin.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, matrix)).ToList(),
                    pin.Physical.Geometry.Indices
                );
            }

            return new PhysicalGeometry(meshBuilder.ToMeshGeometry3D());
        }
    }
}
