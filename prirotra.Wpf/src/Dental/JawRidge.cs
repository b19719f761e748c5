/*
 * Models an editable arch curve as two joined cubic Bézier curves in a 2D plane and samples it in
 * 3D. The start, centre and end anchors are stored directly in the geometry. The four control
 * points are always derived from the anchors and the two pull values, so every setter recomputes
 * them. 3D points map to the plane by dropping Y, and geometry access is moved to the UI thread,
 * which owns the PathGeometry.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Numerics;

using prirotra.DotNet;

namespace prirotra.Wpf.Dental
{
    [DataContract]
    public class JawRidge : ModelBase
    {
        public const int POINT_START = 0;
        public const int POINT_CENTER = 1;
        public const int POINT_END = 2;
        public const int POINT_COUNT = 3;

        /// <summary>
        /// Data contract serialization writes only members marked DataMember, so VerticalPull is
        /// left out. System.Text.Json ignores these attributes and uses the property names.
        /// </summary>
        [DataMember(Name = "horizontal-pull")]
        public double HorizontalPull
        {
            get
            {
                return _HorizontalPull;
            }
            set
            {
                SetProperty(ref _HorizontalPull, value, OnWidthPullChanged);
            }
        }
        /// <summary>
        /// Horizontal offset of the two centre control points from the centre anchor. Larger values
        /// flatten the curve around the centre.
        /// </summary>
        private double _HorizontalPull = 20.0;

        public double VerticalPull
        {
            get
            {
                return _VerticalPull;
            }
            set
            {
                SetProperty(ref _VerticalPull, value, OnHeightPullChanged);
            }
        }
        /// <summary>
        /// Sets the height of the start and end control points: 0 keeps them at their anchor's
        /// height, and 1 lifts them to the centre's height.
        /// </summary>
        private double _VerticalPull = 0.001;

        [DataMember(Name = "point-start")]
        public Point PointStart
        {
            get
            {
                return _PathGeometry.Figures[0].StartPoint;
            }
            set
            {
                _PathGeometry.Figures[0].StartPoint = value;
                UpdateControlPoints();
                RaisePropertyChanged("PointStart");
            }
        }
        [DataMember(Name = "point-center")]
        public Point PointCenter
        {
            get
            {
                // The six points describe two cubic curves: 0 and 1 are controls of the first, 2
                // is the centre anchor, 3 and 4 are controls of the second, and 5 is the end
                // anchor.
                return BezierSegment_get(_PathGeometry).Points[2];
            }
            set
            {
                BezierSegment_get(_PathGeometry).Points[2] = value; UpdateControlPoints();
                RaisePropertyChanged("PointCenter");
            }
        }
        [DataMember(Name = "point-end")]
        public Point PointEnd
        {
            get
            {
                return BezierSegment_get(_PathGeometry).Points[5];
            }
            set
            {
                BezierSegment_get(_PathGeometry).Points[5] = value;
                UpdateControlPoints();
                RaisePropertyChanged("PointEnd");
            }
        }

        protected PathGeometry _PathGeometry = new PathGeometry();

        public JawRidge()
        {
            _PathGeometry = NewBezierGeometry(new Point());
            // All six points must exist before the anchor setters run, because those setters index
            // Points[2] and Points[5] and recompute the control points. The pull fields are
            // already initialised by then.
            for (int i = 0; i < 6; ++i)
            {
                BezierSegment_get(_PathGeometry).Points.Add(new Point());
            }

            PointStart = new Point(-20, 20);
            PointCenter = new Point(0, -20);
            PointEnd = new Point(20, 20);
        }

        [JsonIgnore]
        public PathGeometry Geometry => _PathGeometry;

        public struct Sample
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector3 Tangent;
        }

        public Sample ClosestPoint3D(Vector3 p)
        {
            double closestFraction = 0.0;

            // The geometry is read on the UI thread. A caller on another thread blocks until that
            // thread has run the search.
            Application.Current.Dispatcher.Invoke(() =>
            {
                closestFraction = Geometry.ClosestFraction(ToLocalSpace(p), pSampleCountPerLevel: 6, pLevelCount: 5);
            });

            return Evaluate3D(closestFraction);
        }

        public Sample Evaluate3D(double fraction)
        {
            Point position = new Point();
            Point tangent = new Point();

            Application.Current.Dispatcher.Invoke(() =>
            {
                Geometry.GetPointAtFractionLength(fraction, out position, out tangent);
            });
            // The normal is the tangent turned a quarter turn: tangent (1,0) gives (0,-1), which
            // becomes (0,0,-1) in 3D.
            Point normal = TangentToNormal(tangent);
            return new Sample()
            {
                Position = FromLocalSpace(position),
                Normal = FromLocalSpace(normal),
                Tangent = FromLocalSpace(tangent),
            };
        }

        static public Point ToLocalSpace(Vector3 p)
        {
            // Takes X and Z; FromLocalSpace puts points back at Y = 0, so any original Y is lost.
            return new Point(p.X, p.Z);
        }

        static public Vector3 FromLocalSpace(Point p)
        {
            return new Vector3((float)p.X, 0f, (float)p.Y);
        }

        static public Point TangentToNormal(Point p)
        {
            return new Point(p.Y, -p.X);
        }

        /// <summary>
        /// Maps the start point and all six Bézier points, control points included, so an affine
        /// map gives exactly the mapped curve. The result is separate, and later edits to this
        /// ridge do not change it.
        /// </summary>
        public PathGeometry MapGeometry(Func<Point, Point> pMap)
        {
            PathGeometry result = NewBezierGeometry(pMap(_PathGeometry.Figures[0].StartPoint));

            var src = BezierSegment_get(_PathGeometry);
            var dest = BezierSegment_get(result);
            foreach (var p in src.Points)
            {
                dest.Points.Add(pMap(p));
            }
            return result;
        }

        protected void UpdateControlPoints()
        {
            PolyBezierSegment bezier = BezierSegment_get(_PathGeometry);

            // With the defaults (start (-20,20), centre (0,-20), end (20,20), VerticalPull 0.001
            // and HorizontalPull 20), the control points are (-20,19.96), (-20,-20), (20,-20) and
            // (20,19.96).
            bezier.Points[0] = new Point(GetPoint(0).X, VerticalPull * GetPoint(1).Y + (1.0 - VerticalPull) * GetPoint(0).Y);

            double n = HorizontalPull;

            // Both centre controls share the centre's Y and sit on opposite sides of it, so the
            // curve is smooth and horizontal at the centre.
            bezier.Points[1] = new Point(GetPoint(1).X - n, GetPoint(1).Y);
            bezier.Points[3] = new Point(GetPoint(1).X + n, GetPoint(1).Y);

            bezier.Points[4] = new Point(GetPoint(2).X, VerticalPull * GetPoint(1).Y + (1.0 - VerticalPull) * GetPoint(2).Y);
        }

        public Point GetPoint(int pIndex)
        {
            switch (pIndex)
            {
                case POINT_START: return PointStart;
                case POINT_CENTER: return PointCenter;
                case POINT_END: return PointEnd;
            }
            // Any index other than the three constants returns the origin, and SetPoint ignores
            // it.
            return new Point(0.0, 0.0);
        }

        public void SetPoint(int pIndex, Point p)
        {
            switch (pIndex)
            {
                case POINT_START: PointStart = p; break;
                case POINT_CENTER: PointCenter = p; break;
                case POINT_END: PointEnd = p; break;
            }
        }

        protected PathGeometry NewBezierGeometry(Point pStart)
        {
            PathGeometry pathGeometry = new PathGeometry();
            PolyBezierSegment bezierSegment = new PolyBezierSegment();
            pathGeometry.Figures.Add(new PathFigure(pStart, new PolyBezierSegment[] { bezierSegment }, false));
            return pathGeometry;
        }

        protected static PolyBezierSegment BezierSegment_get(PathGeometry pGeometry)
        {
            return pGeometry.Figures[0].Segments[0] as PolyBezierSegment;
        }

        private void OnWidthPullChanged()
        {
            UpdateControlPoints();
        }

        private void OnHeightPullChanged()
        {
            UpdateControlPoints();
        }
    }
}
