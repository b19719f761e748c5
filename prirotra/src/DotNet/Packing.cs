/*
 * Lays out sized items in rows, tallest first, and yields each item with the center of its slot.
 * Packed2D starts a new row whenever a caller's predicate reports a limit. Packed2Dauto supplies a
 * predicate that caps the first row by item count and caps later rows at the first row's width.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System;

namespace prirotra.DotNet
{
    public static class Packing
    {
        public static IEnumerable<(T item, Vector2 center)> Packed2Dauto<T>(this IEnumerable<T> items, Func<T, Vector2> sizeAccess, int topRowCount)
        {
            float topWidth = float.NaN;
            bool isTop = true;

            return items.Packed2D(sizeAccess, (currentStartX, i) =>
            {
                if (isTop)
                {
                    // i counts items in the row including this one. With topRowCount 3, the fourth
                    // item ends the top row, and topWidth keeps the right edge of the third item.
                    bool limit = i > topRowCount;
                    if (limit)
                        isTop = false;
                    else
                        topWidth = currentStartX;

                    return limit;
                }
                else
                    return currentStartX > topWidth;
            });
        }

        public static IEnumerable<(T item, Vector2 center)> Packed2D<T>(this IEnumerable<T> items, Func<T, Vector2> sizeAccess, Func<float, int, bool> hitRowLimit)
        {
            // Sorting by height, tallest first, makes each row's opening item its tallest, so
            // currentRowHeight taken from that item is enough for the whole row.
            var sorted = items.OrderByDescending(t => sizeAccess(t).Y).ToArray();
            var currentStart = new Vector2();
            // An empty input throws here when enumeration begins, because sorted[0] does not
            // exist.
            float currentRowHeight = sizeAccess(sorted[0]).Y;
            int predictedRowWidth = 0;
            foreach (var item in sorted)
            {
                var size = sizeAccess(item);
                var predictedNewRow = currentStart.X + size.X;
                // The predicate gets the item's would-be right edge and the row's item count.
                // After a break, the count restarts at 1 for the item that opens the new row.
                if (hitRowLimit(predictedNewRow, ++predictedRowWidth))
                {
                    currentStart.X = 0;
                    currentStart.Y += currentRowHeight;
                    currentRowHeight = size.Y;
                    predictedRowWidth = 1;
                }
                // The center is the slot's top-left corner plus half the size. A 4×2 item starting
                // at (6, 0) yields (8, 1).
                yield return (item, currentStart + size * 0.5f);
                currentStart.X += size.X;
            }
        }
    }


}
