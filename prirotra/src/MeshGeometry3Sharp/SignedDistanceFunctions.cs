/*
 * Implicit functions over a lid mesh searched with an AABB tree. The two half-open ones return the
 * L1 distance to the nearest lid point or vertex, signed by the normal there; SkinSdf returns
 * Euclidean distance minus a thickness, giving a shell around the lid.
 */
using System;
using g3;

namespace prirotra.MeshGeometry3Sharp
{
    public class HalfOpenSdf_L1 : ImplicitFunction3d
    {
        private readonly DMesh3 _Lid;
        private readonly DMeshAABBTree3 _LidSearch;

        public HalfOpenSdf_L1(DMesh3 lid, DMeshAABBTree3 spatial = null)
        {
            _Lid = lid;
            // Without a shared tree one is built here; a passed tree must belong to the same lid.
            if (spatial == null)
                spatial = new DMeshAABBTree3(lid, true);
            _LidSearch = spatial;
        }

        public double Value(ref Vector3d pt)
        {
            return Function(_Lid, _LidSearch, ref pt);
        }

        public static double Function(DMesh3 surface, DMeshAABBTree3 spatial, ref Vector3d pt)
        {
            Abbreviations.ClosestInfo(out var distance, surface, spatial, pt);

            var d = distance.TriangleClosest - pt;

            var l1 = d.LengthL1;

            var dot = Vector3d.Dot(d, distance.Triangle.Normal);

            // d points from pt to the surface: normal (0,0,1), closest (0,0,0), pt (0,0,2) gives
            // dot -2 and +2; pt (1,1,-1) gives dot 1 and -3; a point on the surface gives 0.
            return l1 * ((dot <= 0) ? 1 : -1);
        }
    }

    public class HalfOpenSdf_L1Vertices : ImplicitFunction3d
    {
        private readonly DMesh3 _Lid;
        private readonly DMeshAABBTree3 _LidSearch;

        public HalfOpenSdf_L1Vertices(DMesh3 lid, DMeshAABBTree3 spatial = null)
        {
            _Lid = lid;
            if (spatial == null)
                spatial = new DMeshAABBTree3(lid, true);
            _LidSearch = spatial;
        }

        public double Value(ref Vector3d pt)
        {
            return Function(_Lid, _LidSearch, ref pt);
        }

        /// <summary>
        /// exactly the same as the Geometry3Sharp MeshSolidImplicit, but
        /// here the vertices are used for orientation, therefore the function is more stable
        /// </summary>
        public static double Function(DMesh3 surface, DMeshAABBTree3 spatial, ref Vector3d pt)
        {
            // Uses only the nearest vertex and its normal, not the nearest triangle point, so the
            // distance is to that vertex.
            var near = spatial.FindNearestVertex(pt);

            var d = surface.GetVertex(near) - pt;

            var l1 = d.LengthL1;

            var dot = Vector3d.Dot(d, surface.GetVertexNormal(near));

            return l1 * ((dot <= 0) ? 1 : -1);
        }
    }

    public class SkinSdf : BoundedImplicitFunction3d
    {
        private readonly DMesh3 _Lid;
        private readonly DMeshAABBTree3 _LidSearch;

        public SkinSdf(DMesh3 lid)
        {
            _Lid = lid;
            _LidSearch = new DMeshAABBTree3(lid, true);
        }

        public double Tickness { get; set; }

        public double Value(ref Vector3d pt)
        {
            Abbreviations.ClosestInfo(out var distance, _Lid, _LidSearch, pt);

            // The zero level lies at distance Tickness from the lid; with Tickness 0 the value is
            // the plain distance.
            return Math.Sqrt(distance.DistanceSquared) - Tickness;
        }

        public AxisAlignedBox3d Bounds()
        {
            // Expanding by Tickness keeps that zero level inside the reported bounds.
            return _Lid.CachedBounds.Expanded(Tickness);
        }
    }
}
