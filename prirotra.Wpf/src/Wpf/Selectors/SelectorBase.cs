/*
 * Base class for canvas selection shapes. It keeps two polygons with identical points: _Shape has
 * no fill and supplies the geometry, while _ShapeVisual draws the dashed outline and translucent
 * fill. Init adds both to a canvas once. Subclasses add points in Init and move them in
 * UpdateShape. FinishShape rasterizes _Shape into an alpha mask, which TestIsInside then reads,
 * and Dispose removes both polygons from the canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using prirotra.DotNet;
using prirotra.Wpf;

namespace prirotra.Wpf.Selectors
{
    public abstract class SelectorBase : ModelBase, IDisposable
    {
        protected Polygon _Shape;
        protected Polygon _ShapeVisual;
        protected Canvas _Canvas;
        protected Point _Start;

        /// <summary>
        /// Mask size in pixels and one alpha byte per pixel, stored row by row; the mask is empty
        /// until FinishShape.
        /// </summary>
        protected System.Drawing.Size _ShapeTestSize;
        protected byte[] _ShapeTest = new byte[0];
        /// <summary>
        /// Scale from canvas coordinates to mask coordinates.
        /// </summary>
        protected double _SampleFactor = 1;

        public abstract void UpdateShape(Point to);

        /// <summary>
        /// These setters affect only the visible polygon.
        /// </summary>
        public Brush Fill { set => _ShapeVisual.Fill = value; }
        public Brush Stroke { set => _ShapeVisual.Stroke = value; }

        public SelectorBase(Canvas on, Point start) : this()
        {
            Init(on, start);
        }

        /// <summary>
        /// explicit canvas init required
        /// </summary>
        public SelectorBase()
        {
            _Shape = new Polygon();
            // Neither polygon takes hit tests, so mouse input still reaches the canvas beneath.
            _Shape.IsHitTestVisible = false;
            _Shape.Fill = null;
            _Shape.Points = new PointCollection();

            _ShapeVisual = new Polygon();
            _ShapeVisual.IsHitTestVisible = false;
            _ShapeVisual.StrokeDashArray = new DoubleCollection( new[] { 2d, 2d });
            _ShapeVisual.StrokeThickness = 2;
            _ShapeVisual.Points = new PointCollection();

            Fill = new SolidColorBrush(Color.FromScRgb(0.2f, 0, 1, 0));
            Stroke = Brushes.Black;
        }

        public virtual void Init(Canvas on, Point start)
        {
            // A set canvas marks the selector as initialized, so a second Init throws.
            if (_Canvas != null)
            {
                throw new InvalidOperationException("already initialized");
            }

            _Canvas = on;
            _Start = start;

            _Canvas.Children.Add(_ShapeVisual);
            _Canvas.Children.Add(_Shape);
        }

        /// <summary>
        /// AddPoint and SetPoint change both collections together, which keeps them equal in length
        /// and content.
        /// </summary>
        protected void AddPoint(Point p)
        {
            _Shape.Points.Add(p);
            _ShapeVisual.Points.Add(p);
        }

        protected void SetPoint(int id, Point to)
        {
            _Shape.Points[id] = to;
            _ShapeVisual.Points[id] = to;
        }

        protected void SetLastPoint(Point to)
        {
            SetPoint(_Shape.Points.Count - 1, to);
        }

        public void FinishShape(double sampleFactor = 0.5)
        {
            _SampleFactor = sampleFactor;
            // For example, an 800 by 600 canvas with factor 0.5 gives a 400 by 300 mask.
            _ShapeTestSize = new System.Drawing.Size((int)Math.Round(_Canvas.ActualWidth * _SampleFactor), (int)Math.Round(_Canvas.ActualHeight * _SampleFactor));

            var shapeGeom = _Shape.RenderedGeometry.Clone();
            // This scale is set on a modifiable copy of the rendered geometry.
            shapeGeom.Transform = new ScaleTransform(_SampleFactor, _SampleFactor);

            // A white fill on transparent gives alpha 255 inside, 0 outside and partial values
            // along antialiased edges.
            var mask = shapeGeom.RenderToBitmap(Brushes.White, null, _ShapeTestSize.Width, _ShapeTestSize.Height, PixelFormats.Pbgra32);
            var data = new uint[_ShapeTestSize.Count()];
            // The stride is four bytes per pixel.
            mask.CopyPixels(data, mask.PixelWidth * 4, 0);

            // Pbgra32 stores B, G, R, A in memory, so when a pixel is read as a little-endian
            // uint, the alpha is the top byte.
            _ShapeTest = Array.ConvertAll(data, t => (byte)(((t & 0xff000000) >> 24))); //from argb to alpha
        }

        public bool TestIsInside(Point p)
        {
            //assumes that _ShapeTest has a border !
            //i.e. that shape has positive ccw orientation (and cw if test was flipped)

            p.X *= _SampleFactor;
            // Scaling maps canvas coordinates into the mask, and subtracting half a pixel puts
            // pixel centers on whole numbers: with factor 0.5, (100, 40) becomes (49.5, 19.5).
            p.Y *= _SampleFactor;
            p.X -= 0.5;
            p.Y -= 0.5;

            Interpolation.BilinearHelper(p.X, p.Y, out var xLower, out var yLower, out var xUpper, out var yUpper, out var xFactor, out var yFactor);

            // Any neighbor index outside the mask rejects the point. Before FinishShape the size
            // is 0 by 0, so every test returns false.
            if (xLower < 0 || xLower >= _ShapeTestSize.Width) { return false; }
            if (xUpper < 0 || xUpper >= _ShapeTestSize.Width) { return false; }
            if (yLower < 0 || yLower >= _ShapeTestSize.Height) { return false; }
            if (yUpper < 0 || yUpper >= _ShapeTestSize.Height) { return false; }

            var bl = _ShapeTest[yLower * _ShapeTestSize.Width + xLower];
            var br = _ShapeTest[yLower * _ShapeTestSize.Width + xUpper];
            var tl = _ShapeTest[yUpper * _ShapeTestSize.Width + xLower];
            var tr = _ShapeTest[yUpper * _ShapeTestSize.Width + xUpper];

            // Blends the four alpha samples along x, then along y; more than half coverage (above
            // 127) counts as inside.
            var l = Interpolation.Linear(bl, br, xFactor);
            var u = Interpolation.Linear(tl, tr, xFactor);

            return Interpolation.Linear(l, u, yFactor) > 127;
        }

        public void Dispose()
        {
            // Failures, such as a null canvas when Init never ran, are traced rather than thrown
            // out of Dispose.
            try
            {
                _Canvas.Children.Remove(_Shape);
                _Canvas.Children.Remove(_ShapeVisual);
            }
            catch(Exception ex)
            {
                ex.TraceErrorException();
            }
        }
    }
}
