/*
 * Single articulator pin attachment with one round holder and one pin for each of the two jaw
 * bones, all parented to the attachment. Geometry is regenerated after any parameter or PoseLocal
 * change, with holders and pins cleared through InvalidateCaches. When joined to a jaw mesh, the
 * holder is always united in AttachPre, while the pin goes in AttachPre for ortho bones and in
 * AttachPost otherwise, so a bone gets its pin from only one of the two hooks.
 */
using System.ComponentModel;
using System.Linq;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using SharpDX;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_ArticulatorPins_Single : Attachment_ArticulatorPins
    {
        protected Pin[] Pins { get; } =
        {
            new Pin {JawBoneTypeId = 0}, new Pin {JawBoneTypeId = 1}
        };

        /// <summary>
        /// The holder Radius starts at the holder default and is set to half of BaseWidth in
        /// GeneratePhysical.
        /// </summary>
        protected HolderRoundOneDirection[] Holders { get; } =
        {
            new HolderRoundOneDirection {JawBoneTypeId = 0}, new HolderRoundOneDirection {JawBoneTypeId = 1}
        };

        public Attachment_ArticulatorPins_Single()
        {
            Name = CatalogueTexts.AttachmentType_Articulator_Single;
            // Limits run from just above 5 up to 20, with a default of 10, replacing the base's
            // values.
            BaseWidth.Max = 20;
            BaseWidth.Min = 5.00001f;
            BaseWidth.Value = 10;
            foreach (var z in Holders)
            {
                z.PoseParent = this;
                z.Parent = this;
            }

            foreach (var z in Pins)
            {
                z.PoseParent = this;
                z.Parent = this;
            }
        }

        /// <summary>
        /// Any parameter change discards the cached geometry.
        /// </summary>
        protected override void OnParameterValueChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnParameterValueChanged(sender, e);
            Physical = null;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            var invalidateCache = false;
            if (args.Is(nameof(PoseLocal)))
                invalidateCache = true;
            if (invalidateCache)
                Physical = null;
        }

        protected override void InvalidateCaches()
        {
            base.InvalidateCaches();
            foreach (var z in Holders)
                z.Physical = null;
            foreach (var z in Pins)
                z.Physical = null;
        }

        public override void AttachPre(ref MeshHandle to, JawBone toJawBone)
        {
            base.AttachPre(ref to, toJawBone);
            var hg = Holders[toJawBone.JawBoneTypeId];
            to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters(to,
                    Constants.IDENTITY_ARRAY,
                    hg.Physical.At2Mesh,
                    (toJawBone.BasePose + hg.PoseTotal())
                    .ToMatrix().ToDoubleArray(), 0.25));
            if (toJawBone.IsOrtho) AttachPin(ref to, toJawBone);
        }

        public override void AttachPost(ref MeshHandle to, JawBone toJawBone)
        {
            base.AttachPost(ref to, toJawBone);
            if (!toJawBone.IsOrtho) AttachPin(ref to, toJawBone);
        }

        /// <summary>
        /// Pins are indexed by jaw bone id; the pin mesh is united with the jaw mesh at the bone's
        /// base pose combined with the pin's total pose, and the result replaces to.
        /// </summary>
        protected void AttachPin(ref MeshHandle to, JawBone toJawBone)
        {
            var pg = Pins[toJawBone.JawBoneTypeId];
            to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters(to,
                    Constants.IDENTITY_ARRAY,
                    pg.Physical.At2Mesh, (toJawBone.BasePose + pg.PoseTotal())
                    .ToMatrix().ToDoubleArray(), 0.25));
        }

        protected override PhysicalGeometry GeneratePhysical()
        {
            // Without an order, generation yields null.
            if (InOrder == null) return null;

            // The local Y is forced to zero, because Y positioning is locked.
            var posel = PoseLocal;
            posel.Position.Y = 0;
            PoseLocal = posel;

            var identityPose = SharpDxPose.Default;
            var builder = new MeshBuilder(false, false, false);

            foreach (var z in Holders)
            {
                var jb = InJaw.Bones[z.JawBoneTypeId];
                // A BaseWidth of 10 gives a holder radius of 5. Ortho bones get zero-length
                // holders, while the others are lengthened to the farthest ray hit on the bone
                // plus the margin.
                z.Radius = (float)BaseWidth * 0.5f;
                z.PoseLocal = identityPose + jb.BasePose;
                z.Length = jb.IsOrtho ? 0 : DetermineLengthForFullOverlap(z);
                var mat = z.PoseLocal.ToMatrix();
                builder.Append(z.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, mat)).ToList(),
                    z.Physical.Geometry.Indices);
            }

            foreach (var z in Pins)
            {
                var jb = InJaw.Bones[z.JawBoneTypeId];
                // Pins sit exactly at their bone's base pose, with no sideways offset, unlike the
                // double variant.
                z.PoseLocal = jb.BasePose;
                var mat = z.PoseLocal.ToMatrix();
                builder.Append(z.Physical.Geometry.Positions.Transform(v => (Vector3) Vector3.Transform(v, mat)).ToList(),
                    z.Physical.Geometry.Indices);
            }
            
            var result = builder.ToMeshGeometry3D();
            return new PhysicalGeometry(result);
        }
    }
}
