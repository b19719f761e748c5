/*
 * Finds the arc-length fraction whose point on the path lies nearest a given point, using a
 * coarse-to-fine grid search rather than an exact projection.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace prirotra.Wpf
{
    public static class PathGeometryExtensions
    {
        /// <summary>
        /// expensive !!!
        /// </summary>
        public static double ClosestFraction(this PathGeometry pThis, Point pTo, int pSampleCountPerLevel = 6, int pLevelCount = 5)
        {
            var curLowerBound = 0.0;
            var curUpperBound = 1.0;
            var curFraction = 0.5;
            var curMinDist = double.PositiveInfinity;

            // Each level tests pSampleCountPerLevel evenly spaced midpoints inside a window
            // centered on the best fraction so far, and each next window is one sample step wide.
            // With the defaults, level 0 tests 1/12, 3/12, ..., 11/12; if 3/12 wins, level 1 tests
            // from 1/6 to 1/3 in steps of 1/36. Five levels take 30 evaluations and end with a
            // step of 1/7776.
            for (var curLevel = 0; curLevel < pLevelCount; curLevel++)
            {
                var curFullSpan = 1.0 / Math.Pow(pSampleCountPerLevel, curLevel);
                curLowerBound = curFraction - curFullSpan * 0.5;
                curUpperBound = curFraction + curFullSpan * 0.5;

                for (var curSample = 0; curSample < pSampleCountPerLevel; curSample++)
                {
                    var curSpanFraction = (0.5 + curSample) / pSampleCountPerLevel;
                    var curFractionTest = curLowerBound + (curUpperBound - curLowerBound) * curSpanFraction;

                    pThis.GetPointAtFractionLength(curFractionTest, out var curPoint, out var curTangent);
                    var curCurrentDist = (pTo - curPoint).Length;

                    // The best distance carries across levels, so a level changes the result only
                    // if it finds a strictly closer point. The search never returns to parts of
                    // the curve outside the chosen window.
                    if (curCurrentDist < curMinDist)
                    {
                        curMinDist = curCurrentDist;
                        curFraction = curFractionTest;
                    }
                }
            }

            return curFraction;
        }
    }
}
