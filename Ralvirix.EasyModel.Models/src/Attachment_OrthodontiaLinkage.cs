/*
 * Builds a symmetric linkage from four copies of a shared part mesh, placed against jaw bone 1's
 * base, and unites it with the model in AttachPre. Distance (0 to 1) sets how far the halves sit
 * from the centre relative to the socket width. ScalePercent (95 to 110) scales the part in X and
 * Z. Any parameter change clears Physical. ConsiderPreferences can set ScalePercent from the
 * preferences default through a shared helper that updates _IsParameterSetConsidered by reference.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models.Operations;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_OrthodontiaLinkage : AttachmentBase, IAffectedByPreferences
    {
        [DataMember(Name = "param-a")]
        public NumberParameter Distance { get; }

        [DataMember(Name = "param-b")]
        public NumberParameter ScalePercent { get; }

        [DataMember(Name = "isParamBset")]
        protected bool _IsParameterSetConsidered;
        protected const float OVERLAP = 0.2f;
        protected const float HALF_DISTANCE = 6.949f;
        protected const float ATTACH_WALL_THICKNESS = 2.02f;

        /// <summary>
        /// Static, so the part geometry is shared by all instances.
        /// </summary>
        protected static LazyCache<PhysicalGeometry> LinkagePartGeometry;

        public override bool CanChangePose => false;
        protected double LastDistanceAbsolute { get; set; }
        protected double LastSocketBackHalfWidth { get; set; }

        public override float MinimumModelHeight
        {
            get
            {
                try
                {
                    // The result is the depth of the part's lowest point plus HALF_DISTANCE and
                    // 0.03; a minimum Y of -5 gives 11.979. Any error is reported and 0 is
                    // returned.
                    return -LinkagePartGeometry.Value.At2Mesh.GetBoundingBox().Minimum.Y + HALF_DISTANCE + 0.03f;
                }
                catch (Exception e)
                {
                    ErrorHandling.DealMessageError(e, 1);
                    return 0;
                }
            }
        }

        public Attachment_OrthodontiaLinkage()
        {
            Distance = new NumberParameter { Name = Strings.String19, Value = 0.95, Min = 0, Max = 1 };
            ScalePercent = new NumberParameter { Name = Strings.Attachment_OrthodontiaLinkage_ScalePercent, Min = 95, Max = 110, Value = 100};
            
            _IsParameterSetConsidered = false;
            Name = Strings.String18;
            
            AddParameters(false, Distance);
            AddParameters(true, ScalePercent);
        }

        protected override PhysicalGeometry GeneratePhysical()
        {
            // Bone 1 is always used as the socket, whatever bone the attachment is on.
            var socket = InJaw.Bones[1].Base.Value.Geometry;

            // Сместить деталь
            var socketOffset = socket.Bound.Width * 0.849024157728726 * 0.5;
            var move = PoseLocal;
            LastSocketBackHalfWidth = socketOffset;
            // Worked example: a socket width of 40 gives an offset of 16.980. Subtracting 12
            // leaves 4.980, and Distance 0.95 makes 4.731, so X becomes -10.731.
            LastDistanceAbsolute = (Distance.Value * (LastSocketBackHalfWidth - (12)));

            move.Position.X = -(float)(LastDistanceAbsolute + 6);
            move.Position.Y = 0;
            // The part sits OVERLAP below the socket's top Z.
            move.Position.Z = socket.Bound.Maximum.Z - OVERLAP;
            PoseLocal = move;  

            var gap = LinkagePartGeometry.Value.At2Mesh.Copy();
            // SharpDX applies these matrices left to right. The part is shifted down by the wall
            // thickness, scaled in X and Z, then shifted back and moved by -HALF_DISTANCE in Y.
            // The scaling therefore acts about the plane z = ATTACH_WALL_THICKNESS.
            var gapTransform = Matrix.Translation(0, 0, -ATTACH_WALL_THICKNESS);
            var scale = (float)ScalePercent * 0.01f;
            gapTransform *= Matrix.Scaling(scale, 1, scale);
            gapTransform *= Matrix.Translation(0, -HALF_DISTANCE, ATTACH_WALL_THICKNESS);
            gap.Transform(gapTransform.ToDoubleArray());

            // The X shift is -2 times the pose X; for -10.731 it is 21.463. The copy rotated by π
            // about Z negates X and Y, and the shifted pair makes four parts.
            var moveInverted = PoseLocal.Position * -2;
            var flipped = gap.Transformed(Matrix.RotationZ(MathUtil.Pi).ToDoubleArray());
            var gapWithFlipped = prirotra.Mesh.Sharp.Mesh.CombineTriangleMeshes(gap, flipped);
            var gap2 = gapWithFlipped.Transformed(Matrix.Translation(moveInverted.X, 0, 0).ToDoubleArray());
            var final = prirotra.Mesh.Sharp.Mesh.CombineTriangleMeshes(gapWithFlipped, gap2);
            // The whole set is centred on the socket's X centre.
            final.Transform(Matrix.Translation(socket.Bound.Center.X, 0, 0).ToDoubleArray());
            return new PhysicalGeometry(final);
        }
        public override void AttachPre(ref MeshHandle to, JawBone toJawBone)
        {
            // ReSharper disable once BaseAttachPre
            base.AttachPre(ref to, toJawBone);
            // Union with a tolerance of 0.0078125, placed by the bone base pose plus PoseLocal.
            to = BooleanOperations.Compute
            (
                BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters
                (
                    to,
                    Physical.At2Mesh,
                    (toJawBone.BasePose + PoseLocal).ToMatrix().ToDoubleArray(),
                    0.0078125
                )
            );
        }

        protected override void OnParameterValueChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnParameterValueChanged(sender, e);
            // Any parameter change rebuilds the geometry.
            Physical = null;
        }

        public void ConsiderPreferences(Preferences source, RemovableParameterSet p)
        {
            // 100 is passed together with the preference value and the flag for ScalePercent.
            IAffectedByPreferences.ConsiderPreferencesCommon(p, t => ScalePercent.Value = t, 100, p.DefaultOrthodontiaLinkageScalePercent, ref _IsParameterSetConsidered);
        }
    }
}
