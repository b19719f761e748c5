/*
 * Models a loose bar made of one flat holder on a single jaw bone. The bone id is saved under
 * "jaw-bone-type-id" and restored after deserialization. When the bone id changes, the holder and
 * the saved field are updated with it. When the order changes, the name is rebuilt from the jaw
 * bone name. GeneratePhysical zeroes the pose height, places the holder at its bone's base pose
 * and sizes its two sides for full overlap. AttachPre unites the holder mesh with the target mesh
 * before later steps.
 */
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.HelixSharpDx;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_LooseBar : AttachmentBase
    {
        /// <summary>
        /// Holds -1 until JawBoneTypeIdChanged stores an id.
        /// </summary>
        [DataMember(Name = "jaw-bone-type-id")]
        protected int _SavedJawBoneTypeId = -1;

        public override bool CanChangePose => true;

        [OnDeserialized]
        protected void Attachment_LooseBar_OnDeserialized(StreamingContext streamingContext)
        {
            // The saved id is assigned back to JawBoneTypeId after loading.
            JawBoneTypeId = _SavedJawBoneTypeId;
        }

        protected override void JawBoneTypeIdChanged(int arg1, int arg2)
        {
            base.JawBoneTypeIdChanged(arg1, arg2);

            // The holder follows the attachment's bone, because GeneratePhysical looks up the base
            // pose by the holder's id.
            Holder.JawBoneTypeId = JawBoneTypeId;
            _SavedJawBoneTypeId = JawBoneTypeId;
        }

        protected override void InOrderChanged(OrderPrintCreatable arg1, OrderPrintCreatable arg2)
        {
            base.InOrderChanged(arg1, arg2);
            // The bone name is put into the catalogue format; when InJawBone is null, null is
            // passed.
            Name = string.Format(CatalogueTexts.AttachmentType_Articulator_LooseBar, InJawBone?.Name);
        }

        public Attachment_LooseBar()
        {
            Holder = new HolderFlatTwoDirections();
            // The height of 7 gives a radius of 3.5. The holder is parented to this attachment for
            // both pose and hierarchy.
            Holder.Height = 7;
            Holder.Radius = Holder.Height * 0.5f;
            Holder.PoseParent = this;
            Holder.Parent = this;
        }

        protected HolderFlatTwoDirections Holder { get; }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            var positionChanged = false;
            if (args.Is(nameof(PoseLocal)))
            {
                positionChanged = true;
            }

            // Only a PoseLocal change clears Physical here.
            if (positionChanged)
            {
                Physical = null;
            }
        }

        protected override void InvalidateCaches()
        {
            base.InvalidateCaches();
            // The holder keeps its own geometry, so it is cleared as well.
            Holder.Physical = null;
        }

        public override void AttachPre(ref MeshHandle to, JawBone toJawBone)
        {
            // ReSharper disable once BaseAttachPre
            base.AttachPre(ref to, toJawBone);
            var h = Holder;
            // Union with tolerance 0.25, placed by the bone base pose plus the holder's total
            // pose.
            to = BooleanOperations.Compute
            (
                BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters
                (
                    to,
                    Constants.IDENTITY_ARRAY,
                    h.Physical.At2Mesh,
                    (toJawBone.BasePose + h.PoseTotal()).ToMatrix().ToDoubleArray(),
                    0.25
                )
            );
        }
        protected override PhysicalGeometry GeneratePhysical()
        {
            if (InOrder is null)
            {
                return null;
            }

            // The pose is copied, its Y zeroed and written back through the setter.
            var poseMovement = PoseLocal;
            poseMovement.Position.Y = 0;
            PoseLocal = poseMovement;
            var pose = SharpDxPose.Default;
            var meshBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder(false, false, false);

            var holder = Holder;
            holder.PoseLocal = pose + InJaw.Bones[holder.JawBoneTypeId].BasePose;
            // Right is probed at -π/2 and left at +π/2.
            holder.LengthRight = DetermineLengthForFullOverlap(holder, -MathUtil.PiOverTwo);
            holder.LengthLeft = DetermineLengthForFullOverlap(holder, MathUtil.PiOverTwo);
            var matrix = holder.PoseLocal.ToMatrix();
            meshBuilder.Append
            (
                holder.Physical.Geometry.Positions.Select(v => (Vector3) Vector3.Transform(v, matrix)).ToList(),
                holder.Physical.Geometry.Indices
            );

            return new PhysicalGeometry(meshBuilder.ToMeshGeometry3D());
        }
    }
}
