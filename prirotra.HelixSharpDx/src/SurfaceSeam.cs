/*
 * Holds an ordered, optionally closed curve of surface samples and derives new curves from it.
 * Samples are addressed by a float parameter in which each whole number is one stored point, and
 * Evaluate blends the neighbours around that parameter. The smoothing, push-out and resampling
 * methods each return a new seam that takes only Closed from this one. Collection-change events
 * handled by OnPointsCollectionChanged are re-raised as a change of Points, so listeners see both
 * a replaced and a mutated collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.HelixSharpDx
{
    [DataContract]
    public class SurfaceSeam : ModelBase
    {
        private ObservableCollection<SurfaceSample> _Points;

        [DataMember(Name = "closed")]
        private bool _Closed;

        [DataMember(Name = "points")]
        public ObservableCollection<SurfaceSample> Points
        {
            get { return _Points; }
            // SetProperty hands OnPointsChanged the old and new collections, so the
            // collection-change handler can be attached to whichever one is current.
            protected set { SetProperty(ref _Points, value, OnPointsChanged); }
        }

        public bool Closed
        {
            get { return _Closed; }
            set { SetProperty(ref _Closed, value); }
        }

        /// <summary>Passed per tooth to the segmentation (JawBone); a stump sets it to 1.</summary>
        public int NeedsPushOut { get; set; }

        public Vector3 Center
        {
            get
            {
                // Mean of all positions; dividing by at least 1 makes an empty seam return
                // Vector3.Zero rather than dividing by zero.
                Vector3 outValue = Vector3.Zero;
                foreach (var point in Points)
                    outValue += point.Position;
                outValue /= Math.Max(1, Points.Count);
                return outValue;
            }
        }

        private void OnPointsChanged(
            ObservableCollection<SurfaceSample> old,
            ObservableCollection<SurfaceSample> current
        )
        {
            old.SubscribeCollectionChanged(current, OnPointsCollectionChanged);
        }

        private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or reset inside the collection is reported as a change of
            // Points itself, so listeners need only watch the property.
            RaisePropertyChanged(nameof(Points));
        }

        public void Clear()
        {
            Points.Clear();
            Closed = false;
        }

        public IEnumerable<float> FlattenPositions()
        {
            foreach (var p in Points.SelectMany(t => t.Position.Flatten()))
                yield return p;
            // A closed seam repeats the first point's components after the last, so the flat list
            // ends where it began; Points[0] throws if a closed seam is empty.
            if (Closed)
                foreach (var p in Points[0].Position.Flatten())
                    yield return p;
        }

        /// <summary>
        /// Interpolation between the points of the current curve instance with cubic smoothing. A step value of 1 equals the points of the current instance.
        /// </summary>
        /// <param name="step">Distance between two new points. If stepAbsolute == false this relates to knots (one knot is the distance between two points)</param>
        /// <param name="stepAbsolute">If true the step is an absolute scalar</param>
        public SurfaceSeam SampleHermiteCubic(float step, bool stepAbsolute = true)
        {
            var outValue = new SurfaceSeam {Closed = Closed};

            // Positions are converted once because the Interpolation helpers work on this
            // System.Numerics array.
            var p = Points.Select(t => t.Position.ToDotNet()).ToArray();

            float actualStep = step;
            // t is a knot parameter from 0 up to but excluding Points.Count. The first advance is
            // always the raw step; with stepAbsolute set, every later advance comes from
            // StepDistance using step and the current t. With stepAbsolute false, step must be
            // positive or the loop never ends; e.g. step 0.5 on 4 points samples t = 0, 0.5, ...,
            // 3.5, giving 8 points.
            for (float t = 0f; t < Points.Count; t += actualStep)
            {
                Interpolation.HermiteCubicSpline_TangentsByFiniteDifference(
                    p, t,
                    Closed, out System.Numerics.Vector3 position
                );

                outValue.Points.Add(
                    new SurfaceSample()
                    {
                        Position = position.ToSharpDX()
                    }
                );

                if (stepAbsolute)
                    actualStep = Interpolation.StepDistance(step, p, t, Closed);
            }

            return outValue;
        }

        public SurfaceSeam SampleSmoothCubicAbsolute(
            float maxRadius = 2.0f, int steps = 9,
            float radiusLimit = 0.3333f,
            bool newPointsOnlyInRadius = true
        )
        {
            // Fewer than two steps would make steps - 1 zero in the factor division below.
            steps = Math.Max(2, steps);

            var outValue = new SurfaceSeam {Closed = Closed};

            var directions = new Vector3Collection(Points.Count);
            var radii = new float[Points.Count];
            // Each point's tangent is the unit chord from its previous to its next neighbour, and
            // its handle radius is radiusLimit times the shorter adjacent edge, capped at
            // maxRadius. Neighbours wrap around even on an open seam. Example: edges of 3 and 6
            // with the defaults give min(2, 3 * 0.3333), about 1.0.
            for (var i = 0; i < Points.Count; i++)
            {
                var next = MathExtensions.Wrap(i + 1, 0, Points.Count - 1);
                var prev = MathExtensions.Wrap(i - 1, 0, Points.Count - 1);
                directions[i] = (Points[next].Position - Points[prev].Position).Normalized();
                radii[i] = Math.Min(maxRadius, Math.Min((Points[i].Position - Points[next].Position).Length(),
                    (Points[i].Position - Points[prev].Position).Length()) * radiusLimit);
            }

            // An open seam has one segment fewer than it has points; a closed one also joins the
            // last point back to the first through the modulo below.
            var num = Points.Count - (Closed ? 0 : 1);
            for (var i = 0; i < num; i++)
            {
                var next = (i + 1) % Points.Count;
                var ai = Points[i].Position;
                var bi = Points[next].Position;
                // The inner control points sit one radius along each end's tangent, so the curve
                // leaves ai and enters bi along the neighbour chord.
                var a = Points[i].Position + directions[i] * radii[i];
                var b = Points[next].Position - directions[next] * radii[next];
                for (var j = 0; j < steps; j++)
                {
                    // factor runs from 0 to 1 inclusive; with steps 9 it is 0, 0.125, ..., 1, so a
                    // segment's last sample coincides with the next segment's first.
                    var factor = (float) j / (steps - 1);
                    // Three rounds of linear blending evaluate the cubic Bézier with controls ai,
                    // a, b, bi at factor.
                    var aV1 = ai * (1.0f - factor) + a * factor;
                    var aV2 = a * (1.0f - factor) + b * factor;
                    var aV3 = b * (1.0f - factor) + bi * factor;
                    var bV1 = aV1 * (1.0f - factor) + aV2 * factor;
                    var bV2 = aV2 * (1.0f - factor) + aV3 * factor;
                    var outputPoint = bV1 * (1.0f - factor) + bV2 * factor;
                    // With newPointsOnlyInRadius, samples farther than the handle radius from both
                    // ends are dropped, which keeps only the rounded stretches near each point;
                    // Source records the segment's starting index.
                    if (newPointsOnlyInRadius && ((outputPoint - ai).Length() > radii[i] &&
                                                  (outputPoint - bi).Length() > radii[next]))
                        continue;
                    outValue.Points.Add(new SurfaceSample
                        {Position = outputPoint, Source = i});
                }
            }


            return outValue;
        }
        
        public SurfaceSeam PushOut(float distance)
        {
            // Each output sample is the original plus a sample whose position is the unit
            // direction from Center to that point, scaled by distance.
            var outValue = new SurfaceSeam {Closed = Closed};
            var center = Center;
            foreach (var t in Points)
                outValue.Points.Add(t + new SurfaceSample
                {
                    Position = (t.Position - center).Normalized() * distance
                });
            return outValue;
        }

        public SurfaceSeam SampleSmoothQuadraticRelative(float area, int steps)
        {
            steps = Math.Max(2, steps);

            var outValue = new SurfaceSeam {Closed = Closed};


            // For each point i, t sweeps from 0 to 1 and blends a sample moving from parameter i -
            // area to i with one moving from i to i + area. This is a quadratic Bézier through
            // control point i, running from parameter i - area to i + area. Example: area 0.5
            // turns each point into an arc from parameter i - 0.5 to i + 0.5, giving Count * steps
            // output points.
            for (var i = 0; i < Points.Count; i++)
            {
                for (int j = 0; j < steps; j++)
                {
                    float t = ((float) j / ((float) (steps - 1)));
                    SurfaceSample a = Evaluate(i - (1.0f - t) * area);
                    SurfaceSample b = Evaluate(i + t * area);
                    SurfaceSample centre = a * (1.0f - t) + b * t;

                    outValue.Points.Add(centre);
                }
            }

            return outValue;
        }

        public SurfaceSample Evaluate(float t)
        {
            // The result blends the samples at floor(t) and ceiling(t) by factor. A closed seam
            // wraps those indices, so t = 4.5 on 5 points uses index 4 and index 0; an open seam
            // clamps them to the ends. At a whole t both indices match, so the stored sample comes
            // back unchanged, and an empty seam yields default.
            var last = Points.Count - 1;
            if (last < 0)
                return default;
            var floor = Closed
                ? MathExtensions.Wrap((int) MathF.Floor(t), 0, last)
                : Math.Clamp((int) MathF.Floor(t), 0, last);
            var ceiling = Closed
                ? MathExtensions.Wrap((int) MathF.Ceiling(t), 0, last)
                : Math.Clamp((int) MathF.Ceiling(t), 0, last);
            var factor = MathExtensions.Wrap(t, 0f, 1f);
            return Points[floor] * (1 - factor) + Points[ceiling] * factor;
        }
        
        public SurfaceSeam()
        {
            // Assigning through the property setter also runs OnPointsChanged for the initial
            // collection.
            Points = new ObservableCollection<SurfaceSample>();
        }

        public SurfaceSeam(SurfaceSeam original)
        {
            // The copy gets its own collection holding the same samples, so adding or removing
            // points leaves the original unchanged; NeedsPushOut is not copied.
            Points = new ObservableCollection<SurfaceSample>(original.Points);
            Closed = original.Closed;
        }
    }
}
