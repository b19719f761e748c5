/*
 * Models an open ridge curve in a 2D plane as one PolyBezierSegment made of two cubic pieces, with
 * six points after the figure start. Three user points drive it: the figure start, point 2 (the
 * end of the first cubic, called the center) and point 5 (the end). Points 0, 1, 3 and 4 are
 * control points that UpdateControlPoints rebuilds from the pulls whenever a user point or a pull
 * changes. The 3D queries project a world point onto the xz-plane, search or evaluate the geometry
 * on the WPF dispatcher thread, and lift the result back with y set to zero.
 */
using System.Numerics;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using prirotra.DotNet;
using prirotra.Wpf;

namespace prirotra.Wpf.Dental
{
    [DataContract]
    public class JawRidge : ModelBase
    {
        /// <summary>
        /// Indices accepted by GetPoint and SetPoint; POINT_COUNT is how many there are.
        /// </summary>
        public const int POINT_START = 0;
        public const int POINT_CENTER = 1;
        public const int POINT_END = 2;
        public const int POINT_COUNT = 3;

        /// <summary>
        /// Horizontal offset of control points 1 and 3 to either side of the center, which keeps
        /// the tangent at the center horizontal in local space.
        /// </summary>
        [DataMember(Name = "horizontal-pull")]
        public double HorizontalPull { get => _HorizontalPull; set => SetProperty(ref _HorizontalPull, value, OnWidthPullChanged); }
        private double _HorizontalPull = 20;

        /// <summary>
        /// Weight that moves control points 0 and 4 from the start and end heights toward the
        /// center height: 0 keeps them level with their endpoint, and 1 puts them level with the
        /// center.
        /// </summary>
        public double VerticalPull { get => _VerticalPull; set => SetProperty(ref _VerticalPull, value, OnHeightPullChanged); }
        private double _VerticalPull = 0.001;

        [DataMember(Name = "point-start")]
        public Point PointStart
        {
            get => _PathGeometry.Figures[0].StartPoint;
            set
            {
                _PathGeometry.Figures[0].StartPoint = value;
                // Control points depend on all three user points, so each move rebuilds them
                // before notifying.
                UpdateControlPoints();
                RaisePropertyChanged(nameof(PointStart));
            }
        }

        [DataMember(Name = "point-center")]
        public Point PointCenter
        {
            get => BezierSegment_get(_PathGeometry).Points[2];
            set
            {
                BezierSegment_get(_PathGeometry).Points[2] = value;
                UpdateControlPoints();
                RaisePropertyChanged(nameof(PointCenter));
            }
        }

        [DataMember(Name = "point-end")]
        public Point PointEnd
        {
            get => BezierSegment_get(_PathGeometry).Points[5];
            set
            {
                BezierSegment_get(_PathGeometry).Points[5] = value;
                UpdateControlPoints();
                RaisePropertyChanged(nameof(PointEnd));
            }
        }

        public struct Sample
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector3 Tangent;
        }

        public Sample ClosestPoint3D(Vector3 p)
        {
            var closestFraction = 0d;
            // Invoke blocks until the UI dispatcher has run the search, because an unfrozen
            // PathGeometry may only be used on the thread that owns it; the captured local carries
            // the result out.
            Application.Current.Dispatcher.Invoke(() =>
            {
                closestFraction = Geometry.ClosestFraction(ToLocalSpace(p));
            });

            return Evaluate3D(closestFraction);
        }

        public Sample Evaluate3D(double fraction)
        {
            Point p = default;
            Point t = default;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The fraction is of arc length, with 0 at the start and 1 at the end.
                Geometry.GetPointAtFractionLength(fraction, out p, out t);
            });

            var n = TangentToNormal(t);
            var r = new Sample
            {
                Position = FromLocalSpace(p),
                Normal = FromLocalSpace(n),
                Tangent = FromLocalSpace(t)
            };
            return r;
        }

        public static Point ToLocalSpace(Vector3 p) => new Point(p.X, p.Z); //xz-plane space
        /// <summary>
        /// Local Y becomes world Z, and world Y is always zero.
        /// </summary>
        public static Vector3 FromLocalSpace(Point p) => new Vector3((float)p.X, 0, (float)p.Y);
        /// <summary>
        /// Rotates a direction by a quarter turn: tangent (1, 0) gives normal (0, -1).
        /// </summary>
        public static Point TangentToNormal(Point p) => new Point(p.Y, -p.X);

        protected PathGeometry _PathGeometry = new PathGeometry();

        public JawRidge()
        {
            // Replaces the field initializer's geometry with one that holds a single empty
            // PolyBezierSegment. The six placeholder points must exist before the setters below
            // run, because each setter calls UpdateControlPoints, which writes indices 0, 1, 3 and
            // 4.
            _PathGeometry = NewBezierGeometry(new Point());
            for (var i = 0; i < 6; ++i)
            {
                BezierSegment_get(_PathGeometry).Points.Add(new Point());
            }

            // With these defaults, HorizontalPull 20 and VerticalPull 0.001, the control points
            // become (-20, 19.96), (-20, -20), (20, -20) and (20, 19.96).
            PointStart = new Point(-20, 20);
            PointCenter = new Point(0, -20);
            PointEnd = new Point(20, 20);
        }

        [JsonIgnore]
        public PathGeometry Geometry => _PathGeometry;

        /// <summary>
        /// for debugging, should not affect properties or evaluation !
        /// </summary>
        public PathGeometry MapGeometry(System.Func<Point, Point> pMap)
        {
            // Builds a separate geometry with every point passed through pMap, so the stored curve
            // stays untouched.
            var mapped = NewBezierGeometry(pMap(_PathGeometry.Figures[0].StartPoint));

            var inBezier = BezierSegment_get(_PathGeometry);
            var outBezier = BezierSegment_get(mapped);

            foreach (var p in inBezier.Points)
            {
                outBezier.Points.Add(pMap(p));
            }

            return mapped;
        }

        protected void UpdateControlPoints()
        {
            // Reads the user points through GetPoint and writes only the four control points,
            // which depend on nothing but the user points and the pulls, so repeated calls give
            // the same result.
            var bezier = BezierSegment_get(_PathGeometry);

            //vertical: normal is the y axis
            bezier.Points[0] = new Point(GetPoint(POINT_START).X, (VerticalPull * GetPoint(POINT_CENTER).Y) + ((1 - VerticalPull) * GetPoint(POINT_START).Y));

            // Points 1 and 3 sit at the center height, pull units to its left and right; for
            // example, center (0, -20) with pull 20 gives (-20, -20) and (20, -20).
            var pull = HorizontalPull;
            bezier.Points[1] = new Point(GetPoint(POINT_CENTER).X - pull, GetPoint(POINT_CENTER).Y);
            bezier.Points[3] = new Point(GetPoint(POINT_CENTER).X + pull, GetPoint(POINT_CENTER).Y);
            bezier.Points[4] = new Point(GetPoint(POINT_END).X, (VerticalPull * GetPoint(POINT_CENTER).Y) + ((1 - VerticalPull) * GetPoint(POINT_END).Y));
        }

        public Point GetPoint(int pIndex)
        {
            switch (pIndex)
            {
                case POINT_START: return PointStart;
                case POINT_CENTER: return PointCenter;
                case POINT_END: return PointEnd;
                // Unknown indices read as (0, 0); SetPoint ignores them.
                default: return new Point();
            }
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
            var res = new PathGeometry();
            var bezier = new PolyBezierSegment();
            // The figure is open (not closed) and holds one PolyBezierSegment that has no points
            // yet.
            res.Figures.Add(new PathFigure(pStart, new[] { bezier }, false));
            return res;
        }

        /// <summary>
        /// Expects the first segment of the first figure to be a PolyBezierSegment; otherwise the
        /// as-cast yields null.
        /// </summary>
        protected static PolyBezierSegment BezierSegment_get(PathGeometry pGeometry) => pGeometry.Figures[0].Segments[0] as PolyBezierSegment;

        private void OnWidthPullChanged() => UpdateControlPoints();
        private void OnHeightPullChanged() => UpdateControlPoints();
    }
}
