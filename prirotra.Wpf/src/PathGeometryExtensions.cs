/*
 * Finds the fraction of a path's length whose point lies nearest a given point, by sampling from
 * coarse to fine.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace prirotra.Wpf
{
    public static class PathGeometryExtensions
    {
        /*
         * returns: parameter of the path at the closest point
         */
        public static double ClosestFraction(this PathGeometry pThis, Point pTo, int pSampleCountPerLevel = 6, int pLevelCount = 5)
        {
            Point[] closestPair = new Point[] { new Point(0.0, 0.0), new Point(0.0, 0.0) };
            double closestFractionStart = 0.5;
            double closestOfAll = double.PositiveInfinity;

            for (int level = 0; level < pLevelCount; ++level)
            {
                // Each level samples cell centres in a window of width 1/count^level around the
                // best fraction so far. With the defaults, level 0 covers 0 to 1 at 1/12, 3/12 up
                // to 11/12, and level 1 covers a width of 1/6 around the winner. Level 4 has a
                // width of 1/1296, after 30 samples in all.
                double sampleExtent = 1.0 / Math.Pow(pSampleCountPerLevel, level);
                double startEnd = closestFractionStart - sampleExtent / 2;
                double endStart = closestFractionStart + sampleExtent / 2;

                for (int i = 0; i < pSampleCountPerLevel; ++i)
                {
                    double heure = (i + 0.5) / pSampleCountPerLevel;
                    double fractionAlong = startEnd + (endStart - startEnd) * heure;
                    pThis.GetPointAtFractionLength(fractionAlong, out closestPair[0], out closestPair[1]);
                    double dist = (pTo - closestPair[0]).Length;
                    // The best distance carries across levels, so a later level moves the centre
                    // only when it finds a strictly closer point. Each level searches only inside
                    // the window around the current best.
                    if (dist < closestOfAll)
                    {
                        closestOfAll = dist;
                        closestFractionStart = fractionAlong;
                    }
                }
            }

            return closestFractionStart;
        }
    }
}
