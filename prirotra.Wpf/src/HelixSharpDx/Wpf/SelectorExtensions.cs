/*
 * Finds which world-space points a screen-space selector encloses.
 */
using prirotra.Wpf.Selectors;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace prirotra.HelixSharpDx.Wpf
{
    public static class SelectorExtensions
    {
        /// <summary>
        /// Returns indices into pointsWS. Projection runs eagerly on the calling thread, in input
        /// order, before the method returns, so the indices match the input. The inside tests run
        /// in parallel only when the result is enumerated, and indices may come back in any order.
        /// </summary>
        public static IEnumerable<int> TestAreInside(this SelectorBase p, IViewport3DX viewport, ParallelQuery<SharpDX.Vector3> pointsWS)
        {
            return pointsWS
                .AsSequential()
                .Select(t => viewport.Project(t).ToPoint())
                .ToArray()
                .Select((point, i) => new { point = point, index = i })
                .AsParallel()
                .Where(a => p.TestIsInside(a.point))
                .Select(a => a.index);
        }
    }
}
