/*
 * Abstract base for attachments that registers their adjustable parameters and lazily builds and
 * caches their geometry. Parameters added through AddParameters report value changes to
 * OnParameterValueChanged, where subclasses drop the cache. Writing null to Physical runs
 * InvalidateCaches and also announces Agent, the smoothed display mesh. Ray-cast helpers size
 * parts against a jaw bone, and AttachPre and AttachPost let subclasses merge parts into a jaw
 * mesh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshHelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using SharpDX;
using static prirotra.DotNet.Preconditions;
using Point = System.Windows.Point;

namespace Ralvirix.EasyModel.Models
{
    [DataContract]
    public abstract class AttachmentBase : PhysicalObjectBase
    {
        private List<BooleanParameter> _AllBooleanParameters = new List<BooleanParameter>(1);

        private List<NumberParameter> _AllLooseParameters = new List<NumberParameter>(4);
        private List<NumberParameter> _AllPreciseParameters = new List<NumberParameter>(4);

        protected PhysicalGeometry _Physical;

        [Obsolete("might become relevant again, not used now")]
        public virtual float MinimumModelHeight { get; } = 0;

        public virtual bool CanChangePose { get; } = true;

        public virtual bool CanChangePositionY { get; } = true;

        public virtual bool CanChangePositionZ { get; } = true;

        public virtual bool CanChangeRotationY { get; } = true;

        public virtual IReadOnlyList<BooleanParameter> AllBooleanParameters => _AllBooleanParameters;

        public virtual IReadOnlyList<NumberParameter> AllLooseParameters => _AllLooseParameters;

        public virtual IReadOnlyList<NumberParameter> AllPreciseParameters => _AllPreciseParameters;

        /// <summary>
        /// Each parameter is subscribed before it is listed, and then the affected list is
        /// announced; passing one parameter twice subscribes it twice and lists it twice.
        /// </summary>
        protected void AddParameters(bool requirePrecision, params NumberParameter[] p)
        {
            foreach (var i in p)
                i.SubscribeToValue(OnParameterValueChanged);

            if (requirePrecision)
            {
                _AllPreciseParameters.AddRange(p);
                RaisePropertyChanged(nameof(AllPreciseParameters));
            }
            else
            {
                _AllLooseParameters.AddRange(p);
                RaisePropertyChanged(nameof(AllLooseParameters));
            }
        }

        protected void AddParameters(params BooleanParameter[] p)
        {
            foreach (var i in p)
                i.SubscribeToValue(OnParameterValueChanged);

            _AllBooleanParameters.AddRange(p);
            RaisePropertyChanged(nameof(AllBooleanParameters));
        }

        protected virtual void OnParameterValueChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The variant argument is ignored; clearing through the setter runs InvalidateCaches and
        /// re-announces Agent.
        /// </summary>
        public override void ClearCache(int variant = 0)
        {
            Physical = null;
        }

        public override HelixToolkit.SharpDX.Core.MeshGeometry3D Agent
        {
            get
            {
                try
                {
                    // Smoothing with a phong break of 0.8 is applied to At2Mesh.Copy(), not to
                    // At2Mesh itself; on failure the error is traced and the raw geometry is
                    // returned instead. A null Physical yields null.
                    return Physical?.At2Mesh.Copy().Notable(n => n.ApplyPhongBreak(0.8)).ToHelixSharpDx();
                }
                catch (Exception ex)
                {
                    ex.TraceErrorException();
                }

                return Physical?.Geometry;
            }
        }

        public override bool AgentSmooth => true;

        public virtual PhysicalGeometry Physical
        {
            get
            {
                // Generation is retried on each read while the cache is null, including after a
                // failed attempt; precondition failures are traced as info, others as errors, and
                // null is returned.
                if (_Physical == null)
                    try
                    {
                        _Physical = GeneratePhysical();
                    }
                    catch (PreconditionException e)
                    {
                        e.TraceInfoException();
                    }
                    catch (Exception e)
                    {
                        e.TraceErrorException();
                    }

                return _Physical;
            }
            set
            {
                // Only clearing runs InvalidateCaches, so subclasses drop their part geometry
                // before the change is announced.
                if (value == null)
                    InvalidateCaches();

                _Physical = value;
                RaisePropertyChanged(nameof(Physical));
            }
        }

        /// <summary>
        /// The jaw and the bone at jawBoneTypeId must both exist; Require checks each before the
        /// bone is returned.
        /// </summary>
        protected JawBone GetJawBone(int jawBoneTypeId)
        {
            Require(InJaw, nameof(InJaw));
            var result = InJaw.Bones[jawBoneTypeId];
            Require(result, nameof(result));
            return result;
        }

        /// <summary>
        /// Each ray is hit-tested against the bone's base geometry placed at its BasePose, and the
        /// farthest hit over all rays wins; rays that miss are skipped. With no hits the result is
        /// only the margin 2/256 = 0.0078125, while a farthest hit of 12.5 gives 12.5078125.
        /// </summary>
        protected float DetermineLengthForFullOverlap(IEnumerable<Ray> rays, JawBone testBone)
        {
            var testGeometry = testBone.Base.Value?.Geometry;
            Require(testGeometry, nameof(testGeometry));
            var result = 0f;
            foreach (var ray in rays)
            {
                var hd_ray = ray;
                var hits = new List<HelixToolkit.SharpDX.Core.HitTestResult>();
                if (!testGeometry.HitTest(new HelixToolkit.SharpDX.Core.HitTestContext(null, ref hd_ray),
                    testBone.BasePose.ToMatrix(), ref hits, this)) continue;
                foreach (var hit in hits)
                        result = Math.Max(result, (float)hit.Distance);
            }

            return result + (2f / 256); //very tiny bit longer to handle the pin gaps topology corner case
        }

        /// <summary>
        /// Three parallel rays start from the holder's total pose, turned by angleY about the
        /// bone's local Y axis and shifted by Radius*(i-1) in local X and by LengthTestLocalY in
        /// local Y, each pointing along ForwardRH; Radius 5 gives X offsets of -5, 0 and 5.
        /// </summary>
        protected float DetermineLengthForFullOverlap(AttachmentHolderBase p, float angleY = 0)
        {
            var inB = GetJawBone(p.JawBoneTypeId);
            var directions = new Ray[3];
            for (var i = 0; i < directions.Length; i++)
            {
                var testPose = p.PoseTotal();
                testPose.Rotation = Quaternion.RotationAxis(Vector3.Transform(Vector3.UnitY, inB.BasePose.Rotation),
                    angleY) * testPose.Rotation;
                testPose += new SharpDxPose(new Vector3(p.Radius * (i - 1), p.LengthTestLocalY, 0), Quaternion.Identity);
                var testRay = new Ray(testPose.Position, Vector3.Transform(Vector3.ForwardRH, testPose.Rotation));
                directions[i] = testRay;
            }

            return DetermineLengthForFullOverlap(directions, inB);
        }

        /// <summary>
        /// Called when Physical is set to null; subclasses clear their part geometry here.
        /// </summary>
        protected virtual void InvalidateCaches()
        {
        }

        protected virtual PhysicalGeometry GeneratePhysical()
        {
            return null;
        }

        public virtual void AttachPre(ref MeshHandle to, JawBone toJawBone)
        {
        }

        public virtual void AttachPost(ref MeshHandle to, JawBone toJawBone)
        {
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // Physical changes are relayed as Agent changes because Agent is derived from Physical
            // on each read.
            if (args.Is(nameof(Physical)))
                RaisePropertyChanged(nameof(Agent));
        }
    }
}
