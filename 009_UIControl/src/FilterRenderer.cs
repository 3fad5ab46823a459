/*
 * Draws equalizer filter response curves as stacked DrawingVisual layers inside a
 * FrameworkElement: one combined layer created in the constructor, plus one layer per filter
 * registered with AddFilter. The public Draw overloads turn a filter's CalculationStrategy.Module
 * (frequency to gain pairs) into screen points through CalculateFiltersPoint, then render them
 * through the private Draw, which replaces a layer's content and sets its opacity. Layers are kept
 * both in m_Filters, keyed by filter, and in _children, which the VisualChildrenCount and
 * GetVisualChild overrides expose to WPF for rendering and hit testing. A filter must be added
 * before it is drawn or given an opacity, because those calls index m_Filters directly. A left
 * click toggles the opacity of the topmost layer under the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MelviLix.Audio.Components;
using Core.Framework.Utility;

namespace UIControl
{
    internal class FilterRenderer : FrameworkElement
    {
        private const double ENABLED_FILTER_OPACITY = 0.8;
        private const double DISABLED_FILTER_OPACITY = 0.3;

        /// <summary>
        /// Index 0 always holds the combined layer, because the constructor adds it first and
        /// RemoveFilter only removes visuals taken from m_Filters; filter layers follow in the
        /// order they were added, and later entries render above earlier ones.
        /// </summary>
        private VisualCollection _children; // Хранилище графических слоёв.

        // Общий футерпринт полосы частот
        private DrawingVisual m_ConvolutionLayer;

        // Графические слои которые можно включать/выклюать. По каждому графическому слою у которого 
        // HitTesting = 1 определяется какая точка находится в данном слое и дальше по аллгоритму
        // рисуется с разной степенью прозрачности
        private Dictionary<IParametricFilter, DrawingVisual> m_Filters;

        public FilterRenderer()
        {
            m_Filters = new Dictionary<IParametricFilter, DrawingVisual>();

            _children = new VisualCollection(this);

            // Added before any filter layer, so the combined curve is drawn beneath every
            // per-filter curve.
            m_ConvolutionLayer = CreateDrawingVisualRectangle();
            _children.Add(m_ConvolutionLayer);

            // для сглаживания линий
            this.SnapsToDevicePixels = true;

            // The handler is attached to this element, so the sender it receives is the renderer
            // itself.
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MouseLeftButtonUpHandler);
        }

        
       
        #region DebugCode
        /// <summary>
        /// Returns a fresh layer with empty content; the private Draw overload later fills it by
        /// reopening it with RenderOpen, which discards whatever was there.
        /// </summary>
        private DrawingVisual CreateDrawingVisualRectangle()
        {
            DrawingVisual drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext in order to create new drawing content.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new Point(0, 100);
            pathFigure.IsClosed = true;
            Point[] a1 = new Point[] { new Point(200, 100), new Point(400, 150) };
            PolyLineSegment polyLine = new PolyLineSegment();
            polyLine.Points = new PointCollection(a1);
            pathFigure.Segments.Add(polyLine);

            PathGeometry myPathGeometry = new PathGeometry();
            myPathGeometry.Figures.Add(pathFigure);

            Pen pen = new Pen();
            pen.Thickness = 10;

            // Контролирует соединительный тип. 
            pen.LineJoin = PenLineJoin.Bevel;
            pen.StartLineCap = PenLineCap.Triangle;
            pen.EndLineCap = PenLineCap.Square;
            pen.Brush = new SolidColorBrush(System.Windows.Media.Colors.Red);

            GeometryDrawing geometryDrawing1 = new GeometryDrawing(null, pen, myPathGeometry);

            // Persist the drawing content.
            drawingContext.Close();
            return drawingVisual;
        }
        #endregion

        private void MouseLeftButtonUpHandler(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the renderer, which is the coordinate space the
            // hit test below expects.
            Point point = e.GetPosition((UIElement)sender);

            // Perform the hit test against a given portion of the visual object tree.
            System.Windows.Media.VisualTreeHelper.HitTest(
                this,
                null,
                new HitTestResultCallback(this.myCallback),
                new System.Windows.Media.PointHitTestParameters(point));
        }

        /// <summary>
        /// Вешаем обработчик результата теста попадания.
        /// </summary>
        private HitTestResultBehavior myCallback(HitTestResult result)
        {
            // Only DrawingVisual hits change. Opacity flips between exactly 1 and 0.4, so a layer
            // drawn at 0.8 goes to 1 on the first click, then 0.4, then back to 1.
            if (result.VisualHit.GetType() == typeof(DrawingVisual))
            {
                if (((DrawingVisual)result.VisualHit).Opacity == 1)
                {
                    ((DrawingVisual)result.VisualHit).Opacity = 0.4;
                }
                else
                {
                    ((DrawingVisual)result.VisualHit).Opacity = 1;
                }
            }
            // Stop ends the hit test after the first (topmost) hit, so layers lying underneath at
            // the same point keep their opacity.
            return HitTestResultBehavior.Stop;
        }

        #region ClassMethods

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        /// <summary>
        /// Together with VisualChildrenCount this lets WPF enumerate _children; an index outside
        /// 0..Count-1 throws.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return _children[index];
        }

        /// <summary>
        /// Rebuilds one layer from a point list: the first point starts the figure and the rest
        /// form a single polyline, filled with fillColor and outlined by a pen of borderColor and
        /// borderThickness. A null layer is skipped without error.
        /// </summary>
        private void Draw(DrawingVisual drawingVisual, System.Windows.Point[] points, Brush fillColor, Brush borderColor, double borderThickness, double opacity, bool isClosed)
        {
            if (drawingVisual != null)
            {
                DrawingContext drawingContext = drawingVisual.RenderOpen();

                // Рисуем график
                PathFigure pathFigure = new PathFigure();
                // The array must hold at least one point or this index throws; both
                // CalculateFiltersPoint overloads return at least two.
                pathFigure.StartPoint = points[0];
                // When closed, the last point joins back to the first; with both end anchors on
                // the horizontal midline, the fill covers the area between the curve and that
                // midline.
                pathFigure.IsClosed = isClosed;
                var notIntendedFirstPoints = points.Skip(1).ToArray();

                PolyLineSegment polyLine = new PolyLineSegment()
                {
                    Points = new PointCollection(notIntendedFirstPoints)
                };

                pathFigure.Segments.Add(polyLine);

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures.Add(pathFigure);

                System.Windows.Media.Pen pen = new System.Windows.Media.Pen();
                pen.Thickness = borderThickness;

                // Контролирует соединительный тип. 
                pen.LineJoin = PenLineJoin.Bevel;
                pen.StartLineCap = PenLineCap.Triangle;
                pen.EndLineCap = PenLineCap.Square;
                pen.Brush = borderColor;

                GeometryDrawing geometryDrawing = new GeometryDrawing(fillColor, pen, pathGeometry);

                drawingContext.DrawDrawing(geometryDrawing);

                // Persist the drawing content.
                drawingContext.Close();

                // Setting opacity on every redraw overrides any value a click toggled earlier.
                drawingVisual.Opacity = opacity;
            }
        }

        public void SetOpacity(double Opacity)
        {
            m_ConvolutionLayer.Opacity = Opacity;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the filter was never passed to AddFilter or has been
        /// removed.
        /// </summary>
        public void SetOpacity(IParametricFilter filter, double Opacity)
        {
            DrawingVisual drawingVisual = m_Filters[filter];
            drawingVisual.Opacity = Opacity;            
        }

        public void AddFilter(IParametricFilter filter)
        {
            // Adding the same filter twice is ignored; a new filter gets its own layer, appended
            // on top of all existing ones.
            if (!m_Filters.ContainsKey(filter))
            {
                DrawingVisual DrawingVisual = CreateDrawingVisualRectangle();
                m_Filters.Add(filter, DrawingVisual);
                _children.Add(DrawingVisual);
            }

        }

        public void RemoveFilter(IParametricFilter filter)
        {
            // Removing an unknown filter does nothing.
            if (m_Filters.ContainsKey(filter))
            {
                DrawingVisual drawingVisual = m_Filters[filter];

                m_Filters.Remove(filter);
                _children.Remove(drawingVisual);
            }
        }

        /// <summary>
        /// Нарисовать отдельный фильтр путем вычисления графика
        /// </summary>
        public void Draw(IParametricFilter filter, Brush fillColor, Brush borderColor, double borderThickness, double opacity, bool isClosed)
        {            
            // A precision of 1024 produces a 1026-point array: 1024 curve points plus two end
            // anchors.
            System.Windows.Point[] points = CalculateFiltersPoint(1024, filter);

            DrawingVisual drawingVisual = m_Filters[filter];
            Draw(drawingVisual, points, fillColor, borderColor, borderThickness, opacity, isClosed);
        }

        /// <summary>
        /// Нарисовать все фильтры путем вычисления графика
        /// </summary>
        public void Draw(Brush fillColor, Brush borderColor, double borderThickness, double opacity, bool isClosed)
        {
            System.Windows.Point[] points = CalculateFiltersPoint(1024);

            DrawingVisual drawingVisual = m_ConvolutionLayer;
            Draw(drawingVisual, points, fillColor, borderColor, borderThickness, opacity, isClosed);
        }

        /// <summary>
        /// Графический слой зависимый от фильтра
        /// </summary>
        private System.Windows.Point[] CalculateFiltersPoint(int precision, IParametricFilter filter)
        {
            // Slot 0 and the last slot hold the edge anchors; j fills slots from 1 onward, one per
            // Module entry, in enumeration order.
            System.Windows.Point[] points = new System.Windows.Point[precision + 2];
            double shelving = 0;
            int j = 1;

            // Precision is assigned before CalculateFilterModule runs, and the point array is
            // sized from the same value.
            filter.CalculationStrategy.Precision = precision;

            filter.CalculationStrategy.CalculateFilterModule(filter);


            foreach (KeyValuePair<double, double> kvp in filter.CalculationStrategy.Module)
            {
                shelving = 0;
                // Gain is clamped to the filter's Boost range; with Boost -12..12, a module value
                // of 15 draws as 12 and -20 draws as -12.
                if (kvp.Value >= filter.Boost.Minimum && kvp.Value <= filter.Boost.Maximum)
                    shelving = kvp.Value;
                else if (kvp.Value > filter.Boost.Maximum)
                    shelving = filter.Boost.Maximum;
                else if (kvp.Value < filter.Boost.Minimum)
                    shelving = filter.Boost.Minimum;

                // The frequency and its bounds are passed as log10, giving a logarithmic frequency
                // axis across ActualWidth, so each decade gets the same horizontal span.
                points[j].X = Utilits.map(Math.Log10(filter.Frequency.Maximum), Math.Log10(filter.Frequency.Minimum), this.ActualWidth, 0, Math.Log10(kvp.Key));
                // The gain is negated because WPF's Y axis grows downward, so a boost is drawn
                // above the midline and a cut below it.
                points[j].Y = Utilits.map((double)filter.Boost.Maximum, filter.Boost.Minimum, this.ActualHeight, 0, -shelving);
                j++;
            }

            // Начало
            points[0].X = 0;
            // Both anchors sit at half the height; with ActualHeight 200 they are at Y 100, the 0
            // gain line the curve starts from and returns to.
            points[0].Y = ActualHeight / 2;

            // Конец
            points[points.Count() - 1].X = ActualWidth;
            points[points.Count() - 1].Y = ActualHeight / 2;

            return points;
        }

        /// <summary>
        /// Графический слой общий.
        /// </summary>
        private System.Windows.Point[] CalculateFiltersPoint(int precision)
        {
            // Builds the combined curve by summing every filter's gain at each frequency, using
            // the first enumerated filter's frequency points and axis bounds.
            System.Windows.Point[] points = new System.Windows.Point[precision + 2];
            double shelving = 0;
            int j = 1;

            // Заполнение частот в соответствии с точностью
            foreach (KeyValuePair<IParametricFilter, DrawingVisual> keyValuePair in m_Filters)
            {
                var filter = keyValuePair.Key;
                filter.CalculationStrategy.Precision = precision;

                // Every module is recomputed first, because the summing loop below reads each
                // filter's Module at the same frequency keys.
                filter.CalculationStrategy.CalculateFilterModule(filter);
            }


            // Залил графий эквалайзера
            var FirstFilter = m_Filters.FirstOrDefault().Key;
            // With no filters, FirstOrDefault yields a default pair whose Key is null, and a
            // two-point flat line at mid-height is returned.
            if (FirstFilter == null)
            {
                // Нет фильтров: ровная линия посередине
                return new System.Windows.Point[] { new System.Windows.Point(0, ActualHeight / 2), new System.Windows.Point(ActualWidth, ActualHeight / 2) };
            }
            // Frequencies come from whichever filter the dictionary enumerates first; every other
            // filter's Module must contain the same keys, or the indexer below throws
            // KeyNotFoundException.
            foreach (KeyValuePair<double, double> kvp in FirstFilter.CalculationStrategy.Module)
            {
                shelving = 0;
                foreach (KeyValuePair<IParametricFilter, DrawingVisual> keyValuePair in m_Filters)
                {
                    var filter = keyValuePair.Key;
                    shelving += filter.CalculationStrategy.Module[kvp.Key];


                    // Clamping happens after each addition, using that filter's own Boost range,
                    // not once on the final sum. With ±12 bounds and gains 10, 10, -5, the running
                    // total goes 10, 20→12, 7, so the result is 7 where the plain sum 15 would
                    // clamp to 12.
                    if (shelving > filter.Boost.Maximum)
                        shelving = filter.Boost.Maximum;
                    else if (shelving < filter.Boost.Minimum)
                        shelving = filter.Boost.Minimum;
                }

                // Axis scaling uses only the first filter's Frequency and Boost bounds, even
                // though the gain is summed over all filters.
                points[j].X = Utilits.map(Math.Log10(FirstFilter.Frequency.Maximum), Math.Log10(FirstFilter.Frequency.Minimum), this.ActualWidth, 0, Math.Log10(kvp.Key));
                points[j].Y = Utilits.map((double)FirstFilter.Boost.Maximum, FirstFilter.Boost.Minimum, this.ActualHeight, 0, -shelving);
                j++;
            }

            // Начало
            points[0].X = 0;
            points[0].Y = ActualHeight / 2;

            // Конец
            points[points.Count() - 1].X = ActualWidth;
            points[points.Count() - 1].Y = ActualHeight / 2;

            return points;
        }

        #endregion
    }
}
