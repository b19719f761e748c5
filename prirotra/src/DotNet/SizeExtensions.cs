/*
 * Helpers over System.Drawing sizes: pixel counts, aspect ratios, row-major and row-parallel
 * iteration over every (x, y), and mapping normalized UV coordinates to pixels.
 */
using System;
using System.Drawing;
using System.Numerics;
using System.Threading.Tasks;

namespace prirotra.DotNet
{
    public static class SizeExtensions
    {
        public static int Count(this Size size) => size.Width * size.Height;

        /// <summary>
        /// Uses float division, so a zero height gives infinity or NaN rather than an exception.
        /// </summary>
        public static float AspectRatio(this SizeF size) => size.Width / size.Height;
        public static float AspectRatio(this Size size) => AspectRatio((SizeF)size);

        /// <summary>
        /// Rows run in parallel and the columns of a row run in order, so actionXY may be called
        /// concurrently and in no fixed order.
        /// </summary>
        public static void ForEachParallel(this Size size, Action<int, int> actionXY)
        {
            Parallel.For(0, size.Height, y =>
            {
                for (int x = 0; x < size.Width; x++)
                {
                    actionXY(x, y);
                }
            });
        }

        public static void ForEach(this Size size, Action<int, int> actionXY)
        {
            for (int y = 0; y < size.Height; y++)
            {
                for (int x = 0; x < size.Width; x++)
                {
                    actionXY(x, y);
                }
            }
        }

        /// <summary>
        /// Rounds to the nearest pixel, then clamps. With width 4, u 0.3 gives 1 and u 1 gives 4,
        /// clamped to 3. Math.Round sends halves to even, so width 5 with u 0.5 gives 2. An empty
        /// size makes the clamp range invalid, so Math.Clamp throws.
        /// </summary>
        public static Point SampleDiscreteClamped(this Size size, Vector2 uv)
        {
            return new Point(Math.Clamp((int)Math.Round(size.Width * uv.X), 0, size.Width - 1), Math.Clamp((int)Math.Round(size.Height * uv.Y), 0, size.Height - 1));
        }

        /// <summary>
        /// Half a pixel in UV units, e.g. width 4 gives 0.125.
        /// </summary>
        public static Vector2 HalfPixelUvOffset(this Size size)
        {
            return new Vector2(0.5f / size.Width, 0.5f / size.Height);
        }

        public static Vector2 HalfPixelUvOffset(this SizeF size)
        {
            return new Vector2(0.5f / size.Width, 0.5f / size.Height);
        }

        public static Vector2 ToVector2(this SizeF size)
        {
            return new Vector2(size.Width, size.Height);
        }
    }
}
