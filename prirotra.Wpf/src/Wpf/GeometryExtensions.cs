/*
 * Geometry helpers: one rasterizes a geometry into a bitmap, and the other estimates its length by
 * summing the straight edges of its flattened form.
 */
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;

namespace prirotra.Wpf
{
    public static class GeometryExtensions
    {
        public static RenderTargetBitmap RenderToBitmap(this Geometry p, Brush brush, Pen pen, int width, int height, PixelFormat format)
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawGeometry(brush, pen, p);
            // The drawing context must be closed before the visual's content can be rendered.
            drawingContext.Close();

            // At 96 DPI one pixel equals one device-independent unit, so geometry coordinates map
            // directly to pixel positions.
            var rtb = new RenderTargetBitmap(width, height, 96d, 96d, format);
            rtb.Render(drawingVisual);

            return rtb;
        }

        public static double EstimateLength(this Geometry p, double pTolerance, ToleranceType pToleranceType)
        {
            var fp = p.GetFlattenedPathGeometry(pTolerance, pToleranceType);
            var len = 0d;

            foreach(var f in fp.Figures)
            {
                var np = f.StartPoint;

                foreach (var s in f.Segments)
                {
                    // Flattened figures are made of line segments, and this cast relies on that.
                    foreach (var p2 in ((PolyLineSegment)s).Points)
                    {
                        len += (p2 - np).Length;
                        np = p2;
                    }
                }

                // A closed figure also counts its closing edge back to the start point.
                if (f.IsClosed)
                    len += (f.StartPoint - np).Length;
            }

            return len;
        }
    }
}
