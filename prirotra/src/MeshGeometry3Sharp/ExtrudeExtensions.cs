/*
 * Extrudes g3 face selections and edge loops toward a target offset, either in one move or in
 * repeated equal steps. Each loop step restarts from the rim the previous step created.
 */
using g3;

namespace prirotra.MeshGeometry3Sharp
{
    public static class ExtrudeExtensions
    {
        /// <summary>
        /// Returns target scaled to length step: a target of length 10 with step 2 gives n = 5 and
        /// target / 5.
        /// </summary>
        public static Vector3d StepVector(Vector3d target, double step)
        {
            var l = target.Length;
            var n = l / step;
            return target / n;
        }

        public static void ExtrudeInSteps(this MeshFaceSelection faces, Vector3d target, double stepLength)
        {
            var l = target.Length;
            var n = target / l;
            var step = n * stepLength;
            var e = new MeshExtrudeFaces(faces.Mesh, faces)
            {
                ExtrudedPositionF = (v, normal, index) => v + step,
            };
            // Runs ceil(length / stepLength) extrusions, each moving the new faces by one step;
            // length 10 and step 2.5 gives i = 0, 2.5, 5, 7.5, so four.
            for (double i = 0; i < l; i += stepLength)
            {
                e.Extrude();
            }
        }

        public static void ExtrudeInSteps(this MeshExtrudeLoop op, double target, double step)
        {
            for (double i = 0; i < target; i += step)
            {
                op.Extrude();
                // Continuing from the new loop makes the next extrusion grow from the latest rim
                // instead of the original one.
                op.Loop = op.NewLoop;
            }
        }

        public static MeshExtrudeLoop ExtrudeInSteps(this EdgeLoop loop, Vector3d target, double step)
        {
            var l = target.Length;
            var n = l / step;
            var targetStep = target / n;

            var op = new MeshExtrudeLoop(loop.Mesh, loop)
            {
                PositionF = (v, normal, index) => v + targetStep
            };

            // The loop offset per step comes from the same step length, so each extrusion moves
            // one step along target.
            op.ExtrudeInSteps(l, step);

            return op;
        }

        public static MeshExtrudeLoop Extrude(this EdgeLoop loop, Vector3d target)
        {
            var op = new MeshExtrudeLoop(loop.Mesh, loop)
            {
                PositionF = (v, normal, index) => v + target
            };

            op.Extrude();
            op.Loop = op.NewLoop;
            return op;
        }
    }
}
