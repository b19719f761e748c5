/*
 * Turns Text into solid letter meshes laid on the nearest surface of a jaw bone, then either
 * unites them with the model or cuts them into it. Characters renders each rune as a WPF
 * FormattedText, converts the outline to a g3 mesh and extrudes it. It turns the letter to the
 * surface normal at a touch point, then searches the next touch point further along the surface.
 * CharactersCache keeps those per-rune meshes, and CombinedCache merges the non-null ones into the
 * shown geometry. CombinedCache is invalidated whenever CharactersCache changes. AttachPost
 * applies each letter in turn, using union when IsAdditive is set and difference otherwise.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using g3;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Models.Operations;
using Ralvirix.Environment.G3Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using SharpDX;
using MathHelper = HelixToolkit.SharpDX.Core.Maths.MathHelper;

namespace Ralvirix.EasyModel.Models
{
    public class Attachment_Engraving : AttachmentBase
    {
        [DataMember(Name = "text")]
        private string _Text = "";

        private bool _IsAdditive = false;

        public override bool AgentSmooth => false;

        public override bool CanChangeRotationY => false;

        public bool IsAdditive
        {
            get => _IsAdditive;
            set => SetProperty(ref _IsAdditive, value);
        }

        private bool _Rotate180;
        public bool Rotate180
        {
            get => _Rotate180;
            set => SetProperty(ref _Rotate180, value);
        }

        public string Text
        {
            get => _Text;
            set => SetProperty(ref _Text, value);
        }

        /// <summary>
        /// CombinedCache is built from CharactersCache, and the subscription in the constructor
        /// ties its invalidation to that cache.
        /// </summary>
        protected readonly LazyCache<PhysicalGeometry> CombinedCache;
        protected readonly LazyCache<MeshHandle[]> CharactersCache;

        public Attachment_Engraving()
        {
            Name = Ralvirix.Models.Data.CatalogueTexts.AttachmentType_Engraving;
            // ToArray runs the lazy iterator once per invalidation, so the surface searches are
            // not repeated when both GeneratePhysical and AttachPost read the cache.
            CharactersCache = new LazyCache<MeshHandle[]>(cancel => Characters().ToArray());
            CombinedCache = new LazyCache<PhysicalGeometry>(
                cancel =>
                {
                    // Null entries come from runes whose outline gives no vertices and are left
                    // out of the merge.
                    var combined = CharactersCache.Value
                        .Where(t => t != null)
                        .CombineTriangleMeshes(); 
                    return combined == null ? null : new PhysicalGeometry(combined);
                });
            CharactersCache.Subscribe(CharactersCacheChanged);
        }

        /// <summary>
        /// Only these four values are copied; caches and the name come from the default
        /// constructor.
        /// </summary>
        public Attachment_Engraving(Attachment_Engraving original) : this()
        {
            IsAdditive = original.IsAdditive;
            Rotate180 = original.Rotate180;
            PoseLocal = original.PoseLocal;
            Text = original.Text;
        }

        private void CharactersCacheChanged(object sender, PropertyChangedEventArgs e) => CombinedCache.Invalidate();

        protected override PhysicalGeometry GeneratePhysical() => CombinedCache.Value;

        /// <summary>
        /// A change to pose, text or rotation clears Physical so the letters are rebuilt on the
        /// next read.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(PoseLocal))
            {
                Physical = null;
            }

            if (args.PropertyName == nameof(Text))
            {
                Physical = null;
            }

            if (args.PropertyName == nameof(Rotate180))
            {
                Physical = null;
            }
        }
        /// <summary>
        /// Clearing CharactersCache also clears CombinedCache through the subscription set up in
        /// the constructor.
        /// </summary>
        protected override void InvalidateCaches()
        {
            base.InvalidateCaches();
            CharactersCache.Invalidate();
        }

        public override void AttachPost(ref MeshHandle to, JawBone toJawBone)
        {
            // ReSharper disable once BaseAttachPost
            base.AttachPost(ref to, toJawBone);
            ErrorHandling.Require(toJawBone, nameof(toJawBone));

            var union = IsAdditive;
            // Letter meshes are stored relative to the attachment position, so one matrix made
            // from the bone base pose plus PoseLocal places them all.
            var matrix = (toJawBone.BasePose + PoseLocal).ToMatrix().ToDoubleArray();
            foreach (var mesh in CharactersCache.Value)
            {
                if (mesh is null)
                {
                    continue;
                }

                var option = union ? BooleanOperations.OPERATION_UNION : BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B;

                // Each letter works on the result of the previous one, with a tolerance of 0.25.
                to = BooleanOperations.Compute
                (
                    option,
                    new BooleanOperations.Parameters(to, Constants.IDENTITY_ARRAY, mesh, matrix, 0.25)
                );
            }
        }

        protected IEnumerable<MeshHandle> Characters()
        {
            // The font size is also used below to flip glyph Y coordinates.
            var fontSize = 4;
            var text = Text;
            if (string.IsNullOrEmpty(text)) yield break;
            
            var rotate180 = Rotate180;
            var pos = this.PoseTotal().Position;
            var touchPoints = new List<HitTestResult>();
            // The bone is chosen by the sign of the total Y, with Y > 0 giving 0 and Y ≤ 0 giving
            // 1. This also sets JawBoneTypeId as a side effect.
            JawBoneTypeId = pos.Y > 0 ? 0 : 1;
            var jawBone = InJaw.Bones[JawBoneTypeId];
            var jawBoneMatrix = jawBone.BasePose.ToMatrix();
            var search = jawBone.Base.Value?.Geometry.Octree;
            ErrorHandling.Require(search, nameof(search));
            // The query point and the hits are both transformed with the bone base pose matrix,
            // and only one nearest point is asked for.
            var point = Vector3.TransformCoordinate(pos, jawBoneMatrix);
            search.FindNearestPointFromPoint(null, ref point, ref touchPoints, 1);
            foreach (var r in touchPoints)
            {
                r.Transform(jawBoneMatrix);
            }

            // Enumerating runes keeps surrogate pairs together as one character.
            var renderedRunes = text.EnumerateRunes()
                .Select
                (
                    c => new System.Windows.Media.FormattedText
                    (
                        c.ToString(),
                        System.Threading.Thread.CurrentThread.CurrentCulture,
                        System.Windows.FlowDirection.LeftToRight,
                        Catalogue.TypefaceForModels_Bold,
                        fontSize,
                        System.Windows.Media.Brushes.Black,
                        1
                    )
                )
                .ToArray();

            for (int runeIndex = 0; runeIndex < renderedRunes.Length; runeIndex++)
            {
                // With Rotate180 the runes are taken from last to first.
                var rune = rotate180 ? renderedRunes[renderedRunes.Length - 1 - runeIndex] : renderedRunes[runeIndex];
                // The normal mapping flips Y as 4 - y. The rotated mapping takes x' = width - x
                // and y' = y - 0.5, so both axes are mirrored, which is a 180° turn. For width 2.4
                // and the point (0.4, 1), the normal mapping gives (0.4, 3) and the rotated one
                // gives (2.0, 0.5).
                var runeG3 = rune.ToG3(0.05, v => rotate180 ? (new Vector2d(rune.WidthIncludingTrailingWhitespace - v.x, v.y - 0.5)) : (new Vector2d(v.x, fontSize - v.y)));
                if (runeG3.VertexCount <= 0)
                {
                    // An empty glyph yields null, but the advance below still runs, so the spacing
                    // is kept.
                    yield return null;
                }
                else
                {
                    // The letter is raised to z = 1 and extruded with a -2 offset in Z.
                    MeshTransforms.Translate(runeG3, new Vector3d(0, 0, 1));
                    var extruded = new MeshExtrudeMesh(runeG3)
                    {
                        ExtrudedPositionF = (vertex, normal, index) => vertex - Vector3d.AxisZ * 2
                    }.Extrude();
                    // Local Z is turned onto the surface normal at the touch point, constrained
                    // about the Y axis.
                    MeshTransforms.Rotate(runeG3, Vector3d.Zero, Quaterniond.FromToConstrained(Vector3d.AxisZ, touchPoints[0].NormalAtHit.ToGeometry3Sharp(), Vector3d.AxisY));
                    // The offset is taken from pos, which matches the pose AttachPost adds back.
                    MeshTransforms.Translate(runeG3, (-pos + touchPoints[0].PointHit).ToGeometry3Sharp());
                    var mesh = prirotra.MeshGeometry3Sharp.Convert.ToPrirotra(runeG3, false);
                    yield return mesh;
                }

                // Next letter start
                var nextRuneOffsetX = rune.WidthIncludingTrailingWhitespace * 1.2; 
                // The normal has its Y removed and is turned 90° about Y to give a horizontal step
                // along the surface, scaled by 1.2 times the rune width; a width of 2 gives 2.4.
                var nextRunePosition = touchPoints[0].PointHit + Vector3.Transform(touchPoints[0].NormalAtHit * new Vector3(1, 0, 1), Quaternion.RotationAxis(Vector3.UnitY, MathUtil.PiOverTwo)) * (float)nextRuneOffsetX;
                touchPoints.Clear();
                point = Vector3.TransformCoordinate(nextRunePosition, jawBoneMatrix);
                search.FindNearestPointFromPoint(null, ref point, ref touchPoints, 1);
                foreach (var r in touchPoints)
                {
                    r.Transform(jawBoneMatrix);
                }
            }
        }
    }
}
