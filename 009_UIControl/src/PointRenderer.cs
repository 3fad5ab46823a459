/*
 * Draws filled, outlined polylines into a stack of DrawingVisual layers hosted by one
 * FrameworkElement. The constructor creates layer 0, AddLayer appends more and returns their
 * index, and SetOpacity and RemoveLayer address layers by that index. Draw repaints layer 0 by
 * reopening its render context, which replaces what it held before. VisualChildrenCount and
 * GetVisualChild expose the layers to WPF rendering and hit testing. Releasing the left button
 * hit-tests at the pointer and toggles the opacity of the DrawingVisual hit between 1 and 0.4.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace UIControl
{
    class PointRenderer : FrameworkElement
    {
        /// <summary>
        /// Layers in z-order. A layer's index here is the id used by SetOpacity and RemoveLayer,
        /// and passing this as parent makes each entry a visual child of this element.
        /// </summary>
        VisualCollection _children;

        public PointRenderer()
        {
            _children = new VisualCollection(this);
            // Creates layer 0, the one the public Draw always targets.
            _children.Add(CreateDrawingVisualRectangle());
            this.SnapsToDevicePixels = true;
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftButtonUpHandler);
        }

        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            DrawingContext drawingContext = drawingVisual.RenderOpen();

            PathFigure myPathFigure = new PathFigure();
            myPathFigure.StartPoint = new Point(0, 100);
            myPathFigure.IsClosed = true;

            Point[] points = new Point[] { new Point(200, 100), new Point(400, 150) };
            PolyLineSegment lineSegment = new PolyLineSegment();
            lineSegment.Points = new PointCollection(points);

            myPathFigure.Segments.Add(lineSegment);

            PathGeometry myPathGeometry = new PathGeometry();
            myPathGeometry.Figures.Add(myPathFigure);

            Pen myPen = new Pen();
            myPen.Thickness = 10d;
            myPen.LineJoin = PenLineJoin.Bevel;
            myPen.StartLineCap = PenLineCap.Triangle;
            myPen.EndLineCap = PenLineCap.Square;
            myPen.Brush = new SolidColorBrush(Colors.Red);

            GeometryDrawing myGeometryDrawing = new GeometryDrawing(null, myPen, myPathGeometry);

            drawingContext.Close();

            return drawingVisual;
        }

        private void MouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition((UIElement)sender);

            // The hit test starts at this element and reports results to myCallback.
            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(myCallback), new PointHitTestParameters(pt));
        }

        private HitTestResultBehavior myCallback(HitTestResult result)
        {
            // An exact type check, so a subclass of DrawingVisual is not toggled.
            if (result.VisualHit.GetType() == typeof(System.Windows.Media.DrawingVisual))
            {
                var temp = (System.Windows.Media.DrawingVisual)result.VisualHit;

                // Any opacity other than exactly 1, such as 0.4 or a value set by Draw, goes back
                // to 1.
                if (temp.Opacity == 1)
                {
                    temp.Opacity = 0.4;
                }
                else
                {
                    temp.Opacity = 1;
                }
            }

            // Stopping after the first result means only the topmost visual under the point is
            // considered.
            return HitTestResultBehavior.Stop;
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            // An index outside the layers throws here, so SetOpacity with an unknown layer throws
            // rather than doing nothing.
            if (index < 0 || index >= _children.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return _children[index];
        }




        private void Draw
        (
            DrawingVisual drawingVisual,
            Point[] points,
            Brush fillColor,
            Brush borderColor,
            double borderThickness,
            double opacity,
            bool isClosed
        )
        {
            if (drawingVisual != null)
            {
                // RenderOpen discards the visual's earlier content, so each call redraws the layer
                // from scratch.
                DrawingContext drawingContext = drawingVisual.RenderOpen();

                PathFigure figure = new PathFigure();
                // The first point starts the figure and the rest form one polyline. For three
                // points that gives two edges, plus a closing edge back to the start when isClosed
                // is true.
                figure.StartPoint = points[0];
                figure.IsClosed = isClosed;

                Point[] points2 = points.Skip(1).ToArray();
                PolyLineSegment lineSegment = new PolyLineSegment() { Points = new PointCollection(points2) };

                figure.Segments.Add(lineSegment);

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);

                Pen pen = new Pen();
                pen.Thickness = borderThickness;
                pen.LineJoin = PenLineJoin.Bevel;
                pen.StartLineCap = PenLineCap.Triangle;
                pen.EndLineCap = PenLineCap.Square;
                pen.Brush = borderColor;

                GeometryDrawing drawing = new GeometryDrawing(fillColor, pen, geometry);

                drawingContext.DrawDrawing(drawing);

                drawingContext.Close();

                // Opacity applies to the whole layer, not to the fill or pen alone.
                drawingVisual.Opacity = opacity;
            }
        }

        public void Draw(Point[] points, Brush fillColor, Brush borderColor, double borderThickness, double opacity, bool isClosed)
        {
            // Always layer 0; layers added by AddLayer are only reached through SetOpacity and
            // RemoveLayer.
            var v = GetVisualChild(0) as DrawingVisual;

            Draw(v, points, fillColor, borderColor, borderThickness, opacity, isClosed);
        }

        public void SetOpacity(int Layer, double Opacity)
        {
            var temp = (GetVisualChild(Layer) as DrawingVisual);

            if (temp != null)
                temp.Opacity = Opacity;
        }

        public int AddLayer()
        {
            _children.Add(CreateDrawingVisualRectangle());

            // The id is the last index. After RemoveLayer, every later layer shifts down one, so
            // ids returned earlier can name a different layer.
            return _children.Count - 1;
        }

        public void RemoveLayer(int layerId)
        {
            _children.RemoveAt(layerId);
        }
    }
}
