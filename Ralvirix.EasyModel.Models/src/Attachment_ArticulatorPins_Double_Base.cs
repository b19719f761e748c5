/*
 * Shared logic for double articulator pins: a PinsSpacing parameter, four pins and holders
 * supplied by the subclass, all parented to the attachment. Any parameter change or PoseLocal
 * change clears Physical, which in turn clears every holder's and pin's geometry through
 * InvalidateCaches. When the attachment is joined to a jaw mesh, the bone's holder is united into
 * it in AttachPre and its two pins in AttachPost.
 */
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Models.Data;
using SharpDX;
using HelixToolkit.SharpDX.Core;
using prirotra.MeshHelixSharpDx;

namespace Ralvirix.EasyModel.Models
{
    public abstract class Attachment_ArticulatorPins_Double_Base : Attachment_ArticulatorPins
    {
        public Attachment_ArticulatorPins_Double_Base()
        {
            PinsSpacing = new NumberParameter
            {
                Name = CatalogueTexts.Attachment_PinsSpacing,
                Min = 0,
                Max = 20,
                Value = 2.5f
            };
            // Pins alternate bones 0, 1, 0, 1, so a bone id and that id + 2 index the two pins of
            // one bone, which AttachPost relies on.
            Pins = new[]
            {
                new Pin {JawBoneTypeId = 0},
                new Pin {JawBoneTypeId = 1},
                new Pin {JawBoneTypeId = 0},
                new Pin {JawBoneTypeId = 1}
            };
            Name = CatalogueTexts.AttachmentType_Articulator_Double;
            // Overrides the base width limits to a range from just above 10 up to 30, with a
            // default of 16.
            BaseWidth.Max = 30;
            BaseWidth.Min = 10.00001f;
            BaseWidth.Value = 16;
            AddParameters(false, PinsSpacing);
            // Holders is an abstract property read here; auto-property initializers in the
            // subclass run before this constructor, so the array is already filled.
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

        [DataMember(Name = "param-b")]
        public NumberParameter PinsSpacing { get; }

        protected Pin[] Pins { get; }

        protected abstract AttachmentHolderBase[] Holders { get; }

        protected override void InvalidateCaches()
        {
            base.InvalidateCaches();
            foreach (var z in Holders)
                z.Physical = null;
            foreach (var z in Pins)
                z.Physical = null;
        }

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

        public override void AttachPre(ref MeshHandle to, JawBone toJawBone)
        {
            base.AttachPre(ref to, toJawBone);
            // Holders must be indexed by jaw bone id; the holder mesh is placed by the bone's base
            // pose combined with the holder's total pose, united with the jaw mesh, and the result
            // replaces to.
            var hg = Holders[toJawBone.JawBoneTypeId];
            to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters(to,
                    Constants.IDENTITY_ARRAY,
                    hg.Physical.At2Mesh,
                    (toJawBone.BasePose + hg.PoseTotal())
                    .ToMatrix().ToDoubleArray(), 0.25));
        }

        public override void AttachPost(ref MeshHandle to, JawBone toJawBone)
        {
            base.AttachPost(ref to, toJawBone);
            var pg = Pins[toJawBone.JawBoneTypeId];
            to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters(to,
                    Constants.IDENTITY_ARRAY,
                    pg.Physical.At2Mesh, (toJawBone.BasePose + pg.PoseTotal())
                    .ToMatrix().ToDoubleArray(), 0.25));

            // Second pin of the same bone.
            pg = Pins[toJawBone.JawBoneTypeId + 2];
            to = BooleanOperations.Compute(BooleanOperations.OPERATION_UNION,
                new BooleanOperations.Parameters(to,
                    Constants.IDENTITY_ARRAY,
                    pg.Physical.At2Mesh, (toJawBone.BasePose + pg.PoseTotal())
                    .ToMatrix().ToDoubleArray(), 0.25));
        }
    }
}
