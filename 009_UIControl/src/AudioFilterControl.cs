/*
 * Draws the frequency response of a set of audio filters as WPF curves and lets the user edit one
 * filter by dragging handles. ItemsSource is copied into a private list whose order matches the
 * children of PART_SINGLEFILTER, which hold one PointRenderer per filter. The first child of
 * PART_MAIN renders the combined curve. Collection changes, FilterChanged events, size changes and
 * drawing-mode changes all lead to PlotData. PlotData recomputes point arrays over a logarithmic
 * 20 Hz–20 kHz axis and a ±15 dB (or ±180° phase) vertical scale, then repositions the handles.
 * DrawAxis paints the matching grid, and OnMouseMove turns pointer positions back into frequency,
 * boost and Q through the same linear map helper.
 */
namespace UIControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using MelviLix.Audio.Components;
    using System.Collections.Specialized;

    /// <summary>
    /// The template is expected to supply the named PART_ grids and handle elements; a lookup that
    /// fails leaves the matching field null. All coordinates are derived from ActualWidth and
    /// ActualHeight, so drawing depends on the control having been laid out.
    /// </summary>
    public class AudioFilterControl : Control
    {
        /// <summary>
        /// Grado di precisione sul disegno del grafico
        /// </summary>
        private const int STEP = 1024;

        /// <summary>
        /// Vertical range of the module view in dB: +15 maps to the top edge, −15 to the bottom and
        /// 0 dB to mid-height.
        /// </summary>
        private const int MAX_BOOST = 15;

        private const int MIN_BOOST = -15;

        /// <summary>
        /// 20Khz
        /// </summary>
        private const double MAX_FREQ = 20000;

        /// <summary>
        /// Lower end of the logarithmic frequency axis (log10 ≈ 1.301). Together with MAX_FREQ the
        /// axis spans three decades, so each decade takes a third of the width.
        /// </summary>
        private const double MIN_FREQ = 20;


        /// <summary>
        /// Opacities for single-filter curves: enabled filters are drawn at 0.8 and disabled ones
        /// at 0.3, so the active curve stands out.
        /// </summary>
        private const double ENABLED_FILTER_OPACITY = 0.8;
        private const double DISABLED_FILTER_OPACITY = 0.3;

        private const double ENABLED_LAYER_OPACITY = 1;
        private const double DISABLED_LAYER_OPACITY = 0.3;


        /// <summary>
        /// Static counter shared by all instances. Each constructor takes the current value as its
        /// id and then increments it, so ids run 0, 1, 2… in construction order.
        /// </summary>
        static int count = 0;

        private int id = 0;

        /// <summary>
        /// Template parts. _grdFilter hosts the combined-curve renderer as its first child,
        /// _grdaxis holds the grid lines and _grdSigleFilter holds one renderer per filter. The
        /// _partDrag* elements are the handles that hit testing maps to a DragSide.
        /// </summary>
        private Grid _grdFilter=null;
        private Grid _grdaxis=null;
        private Grid _grdroot = null;
        private Grid _grdSigleFilter=null;
        private FrameworkElement _partEvent=null;
        private FrameworkElement _partDragContainer=null;
        private FrameworkElement _partDragLeft = null;
        private FrameworkElement _partDragRight = null;
        private FrameworkElement _partDragUp = null;
        private FrameworkElement _partDragDown = null;
        private FrameworkElement _partDragAll = null;
        private FrameworkElement _partDragQ = null;

        /// <summary>
        /// Private copy of the bound filters. Its order must match the children of _grdSigleFilter,
        /// because PlotData and OnRemoveAction find a filter's renderer by the filter's index in
        /// this list.
        /// </summary>
        private List<IFilter> _itemsSource = new List<IFilter>();



        /// <summary>
        /// Drag state kept across OnMouseMove calls. isFirstHitTest stays true until the first move
        /// with the left button down; that move hit-tests to choose dragSide and captures
        /// startPoint and qOffset. Releasing the button sets it back to true.
        /// </summary>
        bool isFirstHitTest = true;
        /// <summary>
        /// Set at the end of OnApplyTemplate. The property-change handlers check it so they do not
        /// draw before the template parts have been looked up.
        /// </summary>
        bool isTemplateApplied = false;
        Point startPoint;
        private DragSide dragSide;

        /// <summary>
        /// Horizontal offset, on a 0–140 scale, that corresponds to the filter's Q at drag start;
        /// OnMouseMove adds the pointer's travel to it when dragging Q.
        /// </summary>
        double qOffset = 0.0;


        /// <summary>
        /// Its value is copied to the Visibility of the PART_DRAG element when the template is
        /// applied.
        /// </summary>
        public static readonly DependencyProperty DragPartVisibilityProperty = DependencyProperty.Register("DragPartVisibility",
            typeof(Visibility), typeof(AudioFilterControl), new PropertyMetadata(Visibility.Visible,
                new PropertyChangedCallback(OnDragPartVisibilityPropertyChanged)));


        public Visibility DragPartVisibility
        {
            get { return (Visibility)this.GetValue(DragPartVisibilityProperty); }
            set { this.SetValue(DragPartVisibilityProperty, value); }
        }

        private static void OnDragPartVisibilityPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnDragPartVisibilityChanged(Visibility oldValue, Visibility newValue)
        {

        }

        public static readonly DependencyProperty DrawingModeProperty = DependencyProperty.Register("DrawingMode",
        typeof(DrawMode), typeof(AudioFilterControl), new PropertyMetadata(DrawMode.Module,
            new PropertyChangedCallback(OnDrawingModePropertyChanged)));


        public DrawMode DrawingMode
        {
            get { return (DrawMode)this.GetValue(DrawingModeProperty); }
            set { this.SetValue(DrawingModeProperty, value); }
        }

        private static void OnDrawingModePropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControl afc = sender as AudioFilterControl;
            if (afc != null) afc.OnDrawingModeChanged((DrawMode)e.OldValue, (DrawMode)e.NewValue);
        }

        /// <summary>
        /// Every filter is flagged as changed because the Calculate… methods only recompute a
        /// filter's module or phase list when IsChanged is set. Without this, the new mode could
        /// draw from a list that is stale or was never computed.
        /// </summary>
        private void OnDrawingModeChanged(DrawMode oldValue, DrawMode newValue)
        {
            if (isTemplateApplied)
            {
                foreach (IFilter f in _itemsSource)
                    f.IsChanged = true;
                PlotData(true);
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
        typeof(IEnumerable<IFilter>), typeof(AudioFilterControl), new PropertyMetadata(
            new PropertyChangedCallback(OnItemsSourcePropertyChanged)));


        public IEnumerable<IFilter> ItemsSource
        {
            get { return (IEnumerable<IFilter>)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControl afc = sender as AudioFilterControl;
            if (afc != null) afc.OnItemsSourceChanged((IEnumerable<IFilter>)e.OldValue, (IEnumerable<IFilter>)e.NewValue);
        }

        private void OnItemsSourceChanged(IEnumerable<IFilter> oldValue, IEnumerable<IFilter> newValue)
        {

            // The handler is detached from the old collection before it is attached to the new
            // one, so changes in a replaced collection no longer reach this control.
            INotifyCollectionChanged old = oldValue as INotifyCollectionChanged;

            if (null != old)
            {
                old.CollectionChanged -= newValueINotifyCollectionChanged_CollectionChanged;
            }
            INotifyCollectionChanged nw = newValue as INotifyCollectionChanged;
            if (null != nw)
            {
                nw.CollectionChanged += newValueINotifyCollectionChanged_CollectionChanged;
            }
            // Any new source replaces the old filters and renderers, and a null source clears
            // them.
            if (ItemsSource != null)
            {
                // The old filters are removed first, which unsubscribes each one and clears its
                // renderers. Each new filter is then added in enumeration order, keeping the list
                // indexes and renderer indexes aligned.
                if (_itemsSource.Count > 0)
                {
                    OnRemoveAction();
                }
                if (ItemsSource.Count() > 0)
                {
                    foreach (IFilter f in newValue)
                        OnAddAction(f);
                }
                PlotData(true);
            }
            else
            {
                if (_itemsSource.Count > 0)
                {
                    OnRemoveAction();
                }
            }
        }


        void newValueINotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_itemsSource == null)
                _itemsSource = new List<IFilter>();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Every item of Add, Remove and Replace notifications is handled. Move is
                    // ignored.
                    foreach (IFilter f in e.NewItems)
                        OnAddAction(f);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IFilter f in e.OldItems)
                        OnRemoveAction(f);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (IFilter f in e.OldItems)
                        OnRemoveAction(f);
                    foreach (IFilter f in e.NewItems)
                        OnAddAction(f);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    OnResetAction();
                    break;
            }
            // One redraw follows the whole notification, whatever its action and however many
            // items it carried.
            PlotData(true);
        }

        /// <summary>
        /// Subscribes to the filter and appends a renderer at the same index the filter now has in
        /// _itemsSource. Before the template is applied no renderer is created; OnApplyTemplate
        /// adds them later in one pass.
        /// </summary>
        private void OnAddAction(IFilter filter)
        {
            _itemsSource.Add(filter);
            filter.FilterChanged += AudioFilter_FilterChanged;
            if (_grdSigleFilter != null)
                _grdSigleFilter.Children.Add(new PointRenderer());
        }

        /// <summary>
        /// The index is read before removal so that the renderer at the same position is the one
        /// removed. List.Remove drops only the first occurrence, so a filter added twice keeps its
        /// second entry and one handler subscription.
        /// </summary>
        private void OnRemoveAction(IFilter filter)
        {

            int index = _itemsSource.IndexOf(filter);
            _itemsSource.Remove(filter);
            filter.FilterChanged -= AudioFilter_FilterChanged;
            if (_grdSigleFilter != null && index >= 0 && index < _grdSigleFilter.Children.Count)
                _grdSigleFilter.Children.RemoveAt(index);
        }

        /// <summary>
        /// Empties the list and all single-filter renderers. Each filter is unsubscribed first, so
        /// a removed filter no longer triggers redraws.
        /// </summary>
        private void OnRemoveAction()
        {
            foreach (IFilter tmp in _itemsSource)
            {
                tmp.FilterChanged -= AudioFilter_FilterChanged;
            }
            _itemsSource.Clear();
            if (_grdSigleFilter != null)
                _grdSigleFilter.Children.Clear();
        }

        /// <summary>
        /// Reset is handled as a full removal: every filter is unsubscribed and all single-filter
        /// renderers are cleared.
        /// </summary>
        private void OnResetAction()
        {
            foreach (IFilter tmp in _itemsSource)
            {
                tmp.FilterChanged -= AudioFilter_FilterChanged;
            }
            _itemsSource.Clear();
            if (_grdSigleFilter != null)
                _grdSigleFilter.Children.Clear();
        }



        public static readonly DependencyProperty AxisColorProperty = DependencyProperty.Register("AxisColor",
        typeof(SolidColorBrush), typeof(AudioFilterControl), new PropertyMetadata(
            new SolidColorBrush(Colors.LightGray), new PropertyChangedCallback(OnAxisColorPropertyChanged)));


        public SolidColorBrush AxisColor
        {
            get { return (SolidColorBrush)this.GetValue(AxisColorProperty); }
            set { this.SetValue(AxisColorProperty, value); }
        }

        private static void OnAxisColorPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControl afc = sender as AudioFilterControl;
            if (afc != null) afc.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }

        /// <summary>
        /// Grid lines take their stroke from AxisColor when they are drawn, so a new colour only
        /// shows after DrawAxis repaints the whole grid.
        /// </summary>
        private void OnAxisColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
            if (isTemplateApplied)
                DrawAxis();
        }



        public static readonly DependencyProperty ConvolutionColorProperty = DependencyProperty.Register("ConvolutionColor",
        typeof(SolidColorBrush), typeof(AudioFilterControl), new PropertyMetadata(
            new SolidColorBrush(Colors.LightGray), new PropertyChangedCallback(OnConvolutionColorPropertyChanged)));


        public SolidColorBrush ConvolutionColor
        {
            get { return (SolidColorBrush)this.GetValue(ConvolutionColorProperty); }
            set { this.SetValue(ConvolutionColorProperty, value); }
        }

        private static void OnConvolutionColorPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControl afc = sender as AudioFilterControl;
            if (afc != null) afc.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }

        private void OnConvolutionColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
           
        }




        public static readonly DependencyProperty ConvolutionBorderColorProperty = DependencyProperty.Register("ConvolutionBorderColor",
        typeof(SolidColorBrush), typeof(AudioFilterControl), new PropertyMetadata(
            new SolidColorBrush(Colors.LightGray), new PropertyChangedCallback(OnConvolutionBorderColorPropertyChanged)));


        public SolidColorBrush ConvolutionBorderColor
        {
            get { return (SolidColorBrush)this.GetValue(ConvolutionBorderColorProperty); }
            set { this.SetValue(ConvolutionBorderColorProperty, value); }
        }

        private static void OnConvolutionBorderColorPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControl afc = sender as AudioFilterControl;
            if (afc != null) afc.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }

        private void OnConvolutionBorderColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {

        }
        static AudioFilterControl()
        {

            // Makes the control look up its default style, and through it the template with the
            // PART_ elements, by this type rather than by the Control base type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioFilterControl), new FrameworkPropertyMetadata(typeof(AudioFilterControl)));
        }









        /// <summary>
        /// Inizializza una nuova istanza della classe <see cref="AudioFilterControl"/>.
        /// </summary>
        public AudioFilterControl()
        {
            id = count++;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //init axis
            Thumb thmb = new Thumb();
            // Each part is found by name. A part that is missing, or that has a different type,
            // leaves its field null because of the as cast.
            _grdroot = Template.FindName("PART_ROOT", this) as Grid;
            _grdaxis = Template.FindName("PART_AXIS", this) as Grid;
            _grdSigleFilter = Template.FindName("PART_SINGLEFILTER", this) as Grid;
            _grdFilter = Template.FindName("PART_MAIN", this) as Grid;
            _partEvent = Template.FindName("PART_EVENT", this) as FrameworkElement;
            _partDragContainer = Template.FindName("PART_DRAG", this) as FrameworkElement;
            _partDragLeft = Template.FindName("PART_DRAG_LEFT", this) as FrameworkElement;
            _partDragRight = Template.FindName("PART_DRAG_RIGHT", this) as FrameworkElement;
            _partDragUp = Template.FindName("PART_DRAG_UP", this) as FrameworkElement;
            _partDragDown = Template.FindName("PART_DRAG_DOWN", this) as FrameworkElement;
            _partDragAll = Template.FindName("PART_DRAG_ALL", this) as FrameworkElement;
            _partDragQ = Template.FindName("PART_DRAG_Q", this) as FrameworkElement;

            if (_grdFilter != null)
            {
                // The combined-curve renderer has to be the grid's first child, because PlotData
                // reads Children[0].
                _grdFilter.Children.Add(new PointRenderer());
            }
            if (_grdaxis != null)
            {
                // The axis is drawn on Loaded, when layout has given ActualWidth and ActualHeight
                // their values.
                this.Loaded += new RoutedEventHandler(AudioFilterControl_Loaded);
            }
            if (_grdSigleFilter != null)
            {
                // Filters added before the template existed have no renderers yet. One is created
                // per filter here, only while the grid is still empty, so renderer indexes line up
                // with _itemsSource.
                if (_itemsSource.Count > 0 && _grdSigleFilter.Children.Count == 0)
                {
                    for (int i = 0; i < _itemsSource.Count; i++)
                        _grdSigleFilter.Children.Add(new PointRenderer());
                }
            }

            _partDragContainer.Visibility = DragPartVisibility;
            isTemplateApplied = true;
        }


        private void AudioFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrawAxis();
        }


        /// <summary>
        /// Gestisce l'evento <see cref="IFilter.FilterChanged"/>.
        /// </summary>
        /// <param name="sender">Sorgente dell'evento.</param>
        /// <param name="e">Istanza di <see cref="FilterChangedEventArgs"/> contenente informazioni sull'evento.</param>
        void AudioFilter_FilterChanged(object sender, FilterChangedEventArgs e)
        {
            // Any change reported by a subscribed filter redraws all curves and handles.
            if (sender != null)
            {
                PlotData(true);
            }
        }

        /// <summary>
        /// Chiamato quando le dimensioni vengono cambiate.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Every coordinate scales with ActualWidth and ActualHeight, so the grid and curves
            // are rebuilt on each size change. With no filters, nothing is redrawn.
            if (_itemsSource != null)
            {
                if (_itemsSource.Count() > 0)
                {
                    DrawAxis();
                    PlotData(true);
                }
            }
        }

        /// <summary>
        /// Chiamato quando il puntatore del mouse viene spostato nelle aree in cui il filtro può draggare.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The work is queued on the application dispatcher at Render priority, so it runs
            // after the current event handler has returned.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {

                // The filter being edited is the last enabled one in the list. PlotData places the
                // handles for that same filter, because each later enabled filter overwrites the
                // handle positions set by earlier ones.
                IFilter temp = null;
                foreach (IFilter f in _itemsSource)
                {
                    if (f.IsEnable)
                        temp = f;
                }
                if (temp != null)
                {
                    Point pt = e.GetPosition(_grdFilter);

                    // The pointer is clamped to the control's size, so the derived frequency stays
                    // within 20 Hz–20 kHz and the derived boost within ±15 dB.
                    if (pt.X > this.ActualWidth)
                        pt.X = this.ActualWidth;
                    else if (pt.X < 0)
                        pt.X = 0;
                    if (pt.Y > this.ActualHeight)
                        pt.Y = this.ActualHeight;
                    if (pt.Y < 0)
                        pt.Y = 0;
                    // Inverse of the logarithmic mapping used in PlotData. X=0 gives 20 Hz and
                    // X=ActualWidth gives 20 kHz. The midpoint gives 10^2.801 ≈ 632 Hz, truncated
                    // to an int.
                    int x = (int)Math.Pow(10, map(this.ActualWidth, 0, Math.Log10(MAX_FREQ), Math.Log10(MIN_FREQ), pt.X));
                    // Linear from top to bottom: pt.Y=0 gives +15, ActualHeight gives −15 and half
                    // the height gives 0 dB. Only the upper bound is then limited, to the filter's
                    // MaxBoost.
                    float y = (float)map(0, this.ActualHeight, MAX_BOOST, MIN_BOOST, pt.Y);
                    if (y > temp.MaxBoost)
                        y = temp.MaxBoost;

                    Point CurrentPt;

                    // Q-handle height. For y ≥ 0 it sits at the level of y−6 dB, and for negative
                    // y at y+6 dB. That is ActualHeight/5 pixels from the point, toward the 0 dB
                    // line. With ActualHeight=300 and y=3, the point is at 120 and the handle at
                    // 180.
                    if (y >= 0)
                        CurrentPt = new Point(pt.X, map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -y + 6));
                    else
                        CurrentPt = new Point(pt.X, map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -y - 6));

                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Capturing the mouse keeps move events coming to this control while the
                        // button is held, even when the pointer leaves its bounds.
                        Mouse.Capture(this);

                        // Only the first move with the button down runs the hit test, so dragSide
                        // stays fixed for the whole drag even if the pointer slides off the
                        // handle.
                        if (isFirstHitTest)
                        {

                            // The callback stops at the first visual that is one of the drag parts
                            // and sets dragSide from it. If no handle is hit, dragSide keeps its
                            // previous value, which is None after a release.
                            VisualTreeHelper.HitTest(this, null,
                                new HitTestResultCallback(myCallback), new PointHitTestParameters(pt));
                            // startPoint and qOffset anchor Q dragging. qOffset = (Q−0.1)·140/9.9,
                            // so Q=1 gives about 12.7.
                            startPoint = e.GetPosition(_grdFilter);
                            // 10 e 0.1 sono il max e min del valore Q
                            // 140 e 0 sono il max e min del qoffset
                            qOffset = (float)map(10, 0.1, 140, 0, temp.Q);
                        }
                        // Each drag side edits only its own parameters, and None edits nothing.
                        // Assigning Freq, Boost or Q can raise FilterChanged, which redraws
                        // through AudioFilter_FilterChanged.
                        switch (dragSide)
                        {
                            case DragSide.All:
                                temp.Freq = x;
                                temp.Boost = y;
                                break;
                            case DragSide.Left:
                                temp.Freq = x;
                                break;
                            case DragSide.Right:
                                temp.Freq = x;
                                break;
                            case DragSide.Up:
                                temp.Boost = y;
                                break;
                            case DragSide.Down:
                                temp.Boost = y;
                                break;
                            case DragSide.Q:
                                // Applies the inverse of the qOffset mapping to qOffset plus the
                                // pointer's horizontal travel: Q = (pt.X − startPoint.X +
                                // qOffset)·9.9/140 + 0.1. At the start position Q is unchanged,
                                // and moving 14 px to the right adds 0.99.
                                temp.Q = (float)map(140, 0, 10, 0.1, pt.X - (startPoint.X - qOffset)); 
                                break;
                        }
                        // Passing isVisible false hides both handles while the drag runs.
                        MoveDragPart(pt, CurrentPt, dragSide, false);
                        isFirstHitTest = false;
                    }
                    else
                    {
                        // Releasing the button resets the drag state. With DragSide.None,
                        // MoveDragPart moves nothing and only makes the handles visible again at
                        // their last positions.
                        isFirstHitTest = true;
                        dragSide = DragSide.None;
                        MoveDragPart(pt, CurrentPt, dragSide, true);
                        Mouse.Capture(null);
                    }
                }
                e.Handled = true;
            }), System.Windows.Threading.DispatcherPriority.Render);
        }


        HitTestResultBehavior myCallback(HitTestResult result)
        {
            return HitTestCommand(result.VisualHit);
        }

        /// <summary>
        /// Matches the hit visual against the template parts by equality. Returning Continue lets
        /// hit testing move on to visuals lower in z-order when the hit visual is not a handle.
        /// </summary>
        HitTestResultBehavior HitTestCommand(DependencyObject element)
        {
            if (element.Equals(_partDragAll))
            {
                dragSide = DragSide.All;
                return HitTestResultBehavior.Stop;
            }
            else if (element.Equals(_partDragLeft))
            {
                dragSide = DragSide.Left;
                return HitTestResultBehavior.Stop;
            }
            else if (element.Equals(_partDragRight))
            {
                dragSide = DragSide.Right;
                return HitTestResultBehavior.Stop;
            }
            else if (element.Equals(_partDragUp))
            {
                dragSide = DragSide.Up;
                return HitTestResultBehavior.Stop;
            }
            else if (element.Equals(_partDragDown))
            {
                dragSide = DragSide.Down;
                return HitTestResultBehavior.Stop;
            }
            else if (element.Equals(_partDragQ))
            {
                dragSide = DragSide.Q;
                return HitTestResultBehavior.Stop;
            }
            else
                return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Plotta il grafico dei filtri.
        /// </summary>
        /// <param name="redrawAll">if set to <c>true</c> disegna tutti i filtri.</param>
        private void PlotData(bool redrawAll)
        {
            if (_grdFilter != null)
            {
               

                // The combined renderer is the first child of PART_MAIN, added in OnApplyTemplate.
                // If that child is not a PointRenderer, nothing is drawn.
                PointRenderer ptrender = _grdFilter.Children[0] as PointRenderer;
                if (ptrender != null)
                {
                    // Both modes sample STEP (1024) points across the frequency axis. Fase draws
                    // the summed phase, and Module draws the summed, clamped boost.
                    if(DrawingMode == DrawMode.Fase)
                        ptrender.Draw(CalculateFiltersFasePoint(STEP), null, ConvolutionBorderColor, 1.5d, 1d, false);
                    else            
                        ptrender.Draw(CalculateFiltersPoint(STEP), null, ConvolutionBorderColor, 1.5d, 1d, false);

                    PointRenderer ptrendersigle;
                    SolidColorBrush brSigle;
                    double y,y2,x;
                    foreach (IFilter tmp in _itemsSource)
                    {
                        if (tmp.IsEnable || redrawAll)
                        {
                            // Looking up the renderer by the filter's index relies on OnAddAction
                            // and the remove methods keeping _itemsSource and the _grdSigleFilter
                            // children in the same order.
                            ptrendersigle = _grdSigleFilter.Children[_itemsSource.IndexOf(tmp)] as PointRenderer;
                            brSigle = new SolidColorBrush(tmp.FilterColor);     //setto il colore 
                            if (tmp.IsEnable)
                                brSigle.Opacity = ENABLED_FILTER_OPACITY;
                            else
                                brSigle.Opacity = DISABLED_FILTER_OPACITY;

                            // In phase mode the first brush argument is null and the second is a
                            // new brush at full opacity. In module mode the same semi-transparent
                            // brush (0.8 or 0.3) is passed as both arguments.
                            if (DrawingMode == DrawMode.Fase)
                                ptrendersigle.Draw(CalculateFiltersFasePoint(STEP, tmp), null, new SolidColorBrush(tmp.FilterColor), 1, 1, false);
                            else
                                ptrendersigle.Draw(CalculateFiltersPoint(STEP, tmp),brSigle, brSigle , 1, 1, false);

                            //settaggio richiesto per non far uscire dalla vista gli elementi
                            ptrendersigle.SetValue(Panel.ZIndexProperty, 10);

                            
                            // Log10(0) is negative infinity, so a zero frequency is replaced with
                            // 20 Hz before the handle is placed. The new value is written back to
                            // the filter.
                            if (tmp.Freq == 0)
                                tmp.Freq = (float)MIN_FREQ;

                          //ascissa scalata omografia
                            x = map(Math.Log10(MAX_FREQ), Math.Log10(MIN_FREQ), this.ActualWidth, 0, Math.Log10(tmp.Freq));

                          //ordinata scalata omografia 
                            y = map(MAX_BOOST, MIN_BOOST, 0, this.ActualHeight, tmp.Boost);


                            // The point's x is (log10 f − log10 20)·ActualWidth/3 and its y is (15
                            // − Boost)·ActualHeight/30, the same mappings the curves use. y2 is
                            // ActualHeight/5 from y toward 0 dB, as in OnMouseMove. With width
                            // 900, height 300, 200 Hz and +3 dB: x=300, y=120, y2=180.
                            if (tmp.Boost >= 0)
                                y2 = map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -tmp.Boost+6); //6 decibel sopra nella staffa Q
                            else
                                y2 = map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -tmp.Boost-6); //6 decibel sotto nella staffa Q
                            // Only enabled filters move the handles. When several are enabled, the
                            // last one's position remains, which matches the filter that
                            // OnMouseMove edits.
                            if (tmp.IsEnable)
                                MoveDragPart(new Point(x, y), new Point(x, y2), DragSide.All, true); //sposto le staffe di dragging
                        }
                        else
                        {
                            ptrendersigle = _grdSigleFilter.Children[_itemsSource.IndexOf(tmp)] as PointRenderer;
                            ptrendersigle.SetOpacity(0, DISABLED_FILTER_OPACITY);
                            ptrendersigle.SetValue(Panel.ZIndexProperty, 1);
                        }
                        
                    }
                }     
            }
        }

        /// <summary>
        /// Rebuilds the whole grid. It clears PART_AXIS, draws the 0 dB line at mid-height, then
        /// adds vertical lines at 1-2-…-9 steps per decade and horizontal lines at ±5 and ±10 dB.
        /// </summary>
        private void DrawAxis()
        {
            //asse orrizontale
            //qui va disegnato l'asse orrizontale
            IList<Line> lines = new List<Line>();
            lines.Add(new Line());
            lines[0].X1 = 0;
            lines[0].X2 = this.ActualWidth;
            lines[0].Y1 = this.ActualHeight / 2d;
            lines[0].Y2 = this.ActualHeight / 2d;
            lines[0].Stroke = AxisColor;
            _grdaxis.Children.Clear();
            _grdaxis.Children.Add(lines[0]);
            //fine asse orrizontale

            int y_point = 60;
            int Counter = 1;
            double ScaleFreq = 0;
            int step = 1;
            // step is chosen after freq has already been advanced. Lines therefore fall on 20–90
            // in tens, then 100–900 and 1000–9000, then 10000 and 20000: 28 vertical lines in all.
            for (int freq = 20; freq <= 20000; freq += step)
            {
                //il valore dello "sblocco"
                if (freq >= 10 && freq < 100)
                    step = 10;
                else
                if (freq >= 100 && freq < 1000)
                    step = 100;
                else
                if (freq >= 1000 && freq < 10000)
                    step = 1000;
                else
                if (freq >= 10000 && freq < 100000)
                    step = 10000;
                    

                // ScaleFreq = 20·log10(freq/20) runs from 0 to 60 over the three decades. map(60,
                // 0, ActualWidth, 0, …) then scales it linearly: 200 Hz gives 20 and lands at
                // ActualWidth/3, the same place the curves put 200 Hz.
                ScaleFreq = Math.Log10(((double)freq / 20)) * (20);
                lines.Add(new Line());
                lines[Counter].X1 = map(y_point, 0, ActualWidth, 0, ScaleFreq);
                lines[Counter].X2 = map(y_point, 0, ActualWidth, 0, ScaleFreq);
                lines[Counter].Y1 = 0;
                lines[Counter].Y2 = this.ActualHeight;
                lines[Counter].StrokeThickness = 1;
                lines[Counter].Stroke = AxisColor;
                _grdaxis.Children.Add(lines[Counter]);

                Counter++;
            }
            int y_bool;
            //disegno le linee orrizontali
            for (y_bool = -10; y_bool <= 10; y_bool += 5)
            {
                // 0 dB is skipped because the mid-height line already covers it. Each line sits at
                // (y+15)·ActualHeight/30, so with height 300 the lines are at 50, 100, 200 and
                // 250. The values are symmetric, so the set of heights is the same whichever sign
                // convention is used.
                if (y_bool != 0)
                {
                    double VertScaleBoost = map(MAX_BOOST, MIN_BOOST, ActualHeight, 0, y_bool);
                    lines.Add(new Line());
                    lines[Counter].X1 = 0;
                    lines[Counter].X2 = this.ActualWidth;
                    lines[Counter].Y1 = VertScaleBoost;
                    lines[Counter].Y2 = VertScaleBoost;
                    lines[Counter].StrokeThickness = 1;
                    lines[Counter].Stroke = AxisColor;
                    _grdaxis.Children.Add(lines[Counter]);
                    Counter++;
                }
            }
        }


        /// <summary>
        /// Moves only the main handle container. The element is centred on the point by subtracting
        /// half its actual size. Left and Right change only the horizontal position, and Up and
        /// Down only the vertical one. Hidden hides the element but keeps its layout slot.
        /// </summary>
        private void MoveDragPart(Point CurrentPt, DragSide dragSide, bool isVisible)
        {
            if (isVisible)
            {
                _partDragContainer.Visibility = Visibility.Visible;
                switch (dragSide)
                {
                    case DragSide.All:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);
                        break;
                    case DragSide.Left:
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);
                        break;
                    case DragSide.Right:
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);
                        break;
                    case DragSide.Up:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        break;
                    case DragSide.Down:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        break;
                }
            }
            else
                _partDragContainer.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// Like the overload above, but also moves the Q handle by the same per-side rules.
        /// Visibility is switched only when the container is not already visible, so the Q handle
        /// appears together with it. DragSide.None and DragSide.Q position nothing.
        /// </summary>
        private void MoveDragPart(Point CurrentPt,Point CurrentQPt , DragSide dragSide, bool isVisible)
        {
            if (isVisible)
            {
                if (_partDragContainer.Visibility != Visibility.Visible)
                {
                    _partDragContainer.Visibility = Visibility.Visible;
                    _partDragQ.Visibility = Visibility.Visible;
                }
                switch (dragSide)
                {
                    case DragSide.All:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);

                        Canvas.SetTop(_partDragQ, CurrentQPt.Y - _partDragQ.ActualHeight / 2);
                        Canvas.SetLeft(_partDragQ, CurrentQPt.X - _partDragQ.ActualWidth / 2);
                        break;
                    case DragSide.Left:
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);
                        Canvas.SetLeft(_partDragQ, CurrentQPt.X - _partDragQ.ActualWidth / 2);
                        break;
                    case DragSide.Right:
                        Canvas.SetLeft(_partDragContainer, CurrentPt.X - _partDragContainer.ActualWidth / 2);
                        Canvas.SetLeft(_partDragQ, CurrentQPt.X - _partDragQ.ActualWidth / 2);

                        break;
                    case DragSide.Up:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        Canvas.SetTop(_partDragQ, CurrentQPt.Y - _partDragQ.ActualHeight / 2);
                        break;
                    case DragSide.Down:
                        Canvas.SetTop(_partDragContainer, CurrentPt.Y - _partDragContainer.ActualHeight / 2);
                        Canvas.SetTop(_partDragQ, CurrentQPt.Y - _partDragQ.ActualHeight / 2);
                        break;
                }
            }
            else
            {
                _partDragQ.Visibility = Visibility.Hidden;
                _partDragContainer.Visibility = Visibility.Hidden;
            }
        }

        private void ShowFilter(IFilter filter)
        {
        }

        /// <summary>
        /// Calcola il punto da plottare per la visualizzazione del grafico.
        /// </summary>
        /// <param name="precision">Precisione del disegno</param>
        /// <returns><see cref="Point"/></returns>
        private Point[] CalculateFiltersPoint(int precision)
        {
            // Combined module curve of precision+2 points. The first and last points are pinned at
            // 0 dB on the left and right edges, with about precision samples between them at
            // evenly spaced log10 frequencies. Filters flagged as changed are recomputed before
            // sampling.
            Point[] output = new Point[precision +2];
            double lower = Math.Log10(MIN_FREQ);
            double higher = Math.Log10(MAX_FREQ);
            double step = (higher - lower) / precision;
            double freq;
            double prevfreq = 0, boostTemp = 0;
            int j = 1;//indice dei punti dellarray di output
            // The loop bound and the body both use _itemsSource.
            for (int i = 0; i < _itemsSource.Count; i++)
            {
                if (_itemsSource[i].IsChanged)
                    _itemsSource[i].CalculateFilterModule(precision);
            }
            for (double i = lower; i < higher; i += step)
            {
                freq = Math.Pow(10, i);//catturo il boost
                if (freq != prevfreq)
                {
                    boostTemp = 0;
                    // Boosts are summed, and the running total is clamped to ±15 after each
                    // filter. The order of the filters can therefore affect the result: +10, +10,
                    // −10 gives 10, 15, then 5, rather than 10.
                    foreach (IFilter filtertmp in _itemsSource)
                    {
                        // Sample j reads entry j−1, so each ModuleList is read from index 0 up to
                        // about precision−1.
                        boostTemp += filtertmp.ModuleList[j-1];
                        if (boostTemp > 15)
                            boostTemp = 15;
                        else if (boostTemp < -15)
                            boostTemp = -15;
                    }
                }

                output[j].X = map(higher, lower, this.ActualWidth, 0, i);//funzione di omografia
                // Y = (15 − boost)·ActualHeight/30, so +15 dB is at the top and −15 dB at the
                // bottom. With height 300, +6 dB gives 90.
                output[j].Y = map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -boostTemp);//funzione di omografia


                //---------------------------------------------------------

                j++;
            }

            
           
                //aggiunta punti iniziali e finali
            output[0].X = 0;
            // Endpoints at mid-height (0 dB) close the curve at both edges.
            output[0].Y = this.ActualHeight / 2;

            output[output.Count() - 1].X = this.ActualWidth;
            output[output.Count() - 1].Y = this.ActualHeight / 2;
           
            return output;
        }




        /// <summary>
        /// Calcola il punto da plottare per la visualizzazione del grafico.
        /// </summary>
        /// <param name="precision">Precisione del disegno</param>
        /// <returns><see cref="Point"/></returns>
        private Point[] CalculateFiltersPoint(int precision, IFilter filter)
        {
            // Single-filter module curve. It uses the same sampling and endpoints as the combined
            // version, but this filter's value is clamped to ±15 on its own.
            Point[] output = new Point[precision + 2];
            double lower = Math.Log10(MIN_FREQ);
            double higher = Math.Log10(MAX_FREQ);
            double step = (higher - lower) / precision;
            double freq;
            double prevfreq = 0, boostTemp = 0;
            int j = 1;//indice dei punti dellarray di output
            if (filter.IsChanged)
                filter.CalculateFilterModule(precision);
            for (double i = lower; i < higher; i += step)
            {
                freq = Math.Pow(10, i);//catturo il boost
                if (freq != prevfreq)
                {
                    boostTemp = 0;
                    // Values inside ±15 pass through unchanged. Larger values are cut to the
                    // nearest limit, so 20 becomes 15 and −18 becomes −15.
                    if (filter.ModuleList[j-1] >= -15  && filter.ModuleList[j-1] <= 15 )
                        boostTemp = filter.ModuleList[j-1];
                    else if (filter.ModuleList[j-1] > 15)
                        boostTemp = 15;
                    else if (filter.ModuleList[j-1] < -15)
                        boostTemp = -15;
                }

                output[j].X = map(higher, lower, this.ActualWidth, 0, i);//funzione di omografia
                output[j].Y = map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -boostTemp);//funzione di omografia


                //---------------------------------------------------------

                j++;
            }
            //aggiunta punti iniziali e finali
            output[0].X = 0;
            output[0].Y = this.ActualHeight / 2;

            output[output.Count() - 1].X = this.ActualWidth;
            output[output.Count() - 1].Y = this.ActualHeight / 2;
            return output;
        }



        /// <summary>
        /// Calcola il punto da plottare per la visualizzazione del grafico della fase.
        /// </summary>
        /// <param name="precision">Precisione del disegno</param>
        /// <returns><see cref="Point"/></returns>
        private Point[] CalculateFiltersFasePoint(int precision)
        {
            // Combined phase curve. It has the same layout as the module curve, but it sums
            // FaseList values, does not clamp them, and recomputes the phase lists of changed
            // filters.
            Point[] output = new Point[precision + 2];
            double lower = Math.Log10(MIN_FREQ);
            double higher = Math.Log10(MAX_FREQ);
            double step = (higher - lower) / precision;
            double freq;
            double prevfreq = 0, boostTemp = 0,boosttmp = 0;
            int j = 1;//indice dei punti dellarray di output
            for (int i = 0; i < _itemsSource.Count; i++)
            {
                if (_itemsSource[i].IsChanged)
                    _itemsSource[i].CalculateFilterFase(precision);
            }
            for (double i = lower; i < higher; i += step)
            {
                freq = Math.Pow(10, i);//catturo il boost
                if (freq != prevfreq)
                {
                    boostTemp = 0;
                    boosttmp = 0;
                    foreach (IFilter filtertmp in _itemsSource)
                    {
                       boosttmp += filtertmp.FaseList[j-1];
                       
                    }
                    boostTemp = boosttmp;
                }
                // The summed phase is wrapped once toward ±180°; for example, a total of 250°
                // becomes −110°.
                if (boostTemp > 180)
                    boostTemp = boostTemp - 360;
                else if (boostTemp < -180)
                    boostTemp = boostTemp + 360;
                output[j].X = map(higher, lower, this.ActualWidth, 0, i);//funzione di omografia
                // Y = (180 − phase)·ActualHeight/360: +180° is at the top, −180° at the bottom and
                // 0° at mid-height.
                output[j].Y = map(180, -180, this.ActualHeight, 0, -boostTemp);//funzione di omografia


                //---------------------------------------------------------

                j++;
            }
            //aggiunta punti iniziali e finali
            output[0].X = 0;
            output[0].Y = this.ActualHeight / 2;

            output[output.Count() - 1].X = this.ActualWidth;
            output[output.Count() - 1].Y = this.ActualHeight / 2;
            return output;
        }

        /// <summary>
        /// Single-filter phase curve. This filter's FaseList values are drawn on the same ±180°
        /// scale without clamping or wrapping.
        /// </summary>
        private Point[] CalculateFiltersFasePoint(int precision,IFilter filter)
        {
            Point[] output = new Point[precision + 2];
            double lower = Math.Log10(MIN_FREQ);
            double higher = Math.Log10(MAX_FREQ);
            double step = (higher - lower) / precision;
            double freq;
            double prevfreq = 0, boostTemp = 0;
            int j = 1;//indice dei punti dellarray di output
            if (filter.IsChanged)
                filter.CalculateFilterFase(precision);
            for (double i = lower; i < higher; i += step)
            {
                freq = Math.Pow(10, i);//catturo il boost
                if (freq != prevfreq)
                {
                    boostTemp = filter.FaseList[j - 1];
                }
                output[j].X = map(higher, lower, this.ActualWidth, 0, i);//funzione di omografia
                output[j].Y = map(180, -180, this.ActualHeight, 0, -boostTemp);//funzione di omografia


                //---------------------------------------------------------

                j++;
            }
            //aggiunta punti iniziali e finali
            output[0].X = 0;
            output[0].Y = this.ActualHeight / 2;

            output[output.Count() - 1].X = this.ActualWidth;
            output[output.Count() - 1].Y = this.ActualHeight / 2;
            return output;
        }


        /// <summary>
        /// Map the specified value.
        /// </summary>
        /// <param name="rifMax">Il massimo della funzione di rif.</param>
        /// <param name="rifMin">Il minimo della funzione di rif.</param>
        /// <param name="Max">Il subject maximum.</param>
        /// <param name="Min">Il subject minimum.</param>
        /// <param name="rifX">La X di rif.</param>
        /// <returns>double</returns>
        public static double map(double rifMax, double rifMin, double Max, double Min, double rifX)
        {
            // Linear interpolation that maps rifX from [rifMin, rifMax] onto [Min, Max]; values
            // outside the range extrapolate. For example, map(10, 0, 100, 0, 2.5) = 25. If rifMax
            // equals rifMin the division by zero yields infinity or NaN for doubles, not an
            // exception.
            return ((rifX - rifMin) * (Max - Min) / (rifMax - rifMin) + Min);
        }

        /// <summary>
        /// Selects which curves PlotData draws: Module uses the CalculateFiltersPoint methods and
        /// Fase uses the CalculateFiltersFasePoint methods.
        /// </summary>
        public enum DrawMode
        {
            Module,
            Fase
        }
        /// <summary>
        /// None is the default value, so no handle is active until a hit test sets one.
        /// </summary>
        private enum DragSide
        {
            None,
            Up,
            Down,
            Left,
            Right,
            All,
            Q
        }

        /// <summary>
        /// Gain in dB of a second-order response at frequency f around fzero. A = 10^(boost/40),
        /// and W = f/fzero because the 2π factors cancel. Each branch forms the real part num2/num
        /// and the imaginary part num3/num, then returns MIN_FREQ·log10 of their magnitude.
        /// MIN_FREQ is 20, so the result is 20·log10|H|. For example, boost 20 gives A ≈ 3.16, and
        /// f=1000 with fzero=500 gives W=2.
        /// </summary>
        double Calculate(double f, double fzero, double boost, double Q, int FilterType)
        {
            double A = 0.0;
            double Wzero = 0.0;
            double ret = 0.0;
            double W = 0.0;
            double boostdb = 0.0;
            double boostVal = 40.0;

            boostdb = (double)(boost / boostVal);
            A = (double)Math.Pow(10, boostdb);
            Wzero = (double)(2 * Math.PI * fzero);
            W = (double)(2 * Math.PI * f / Wzero);

            // A non-positive f, fzero or Q returns 0 before any division by Q or logarithm is
            // taken. A FilterType outside 2–7 leaves ret at 0.
            if (f > 0 && fzero > 0 && Q > 0)
            {
                try
                {
                    double num, num2, num3;
                    if (FilterType == 4)   //filtro passa alto
                    {
                        num = (double)(Math.Pow(1 - Math.Pow(W, 2), 2) + Math.Pow(W * (1 / (A * Q)), 2));
                        num2 = (double)(Math.Pow(W / Q, 2) + Math.Pow(1 - Math.Pow(W, 2), 2));
                        num3 = (double)((1 - Math.Pow(W, 2)) * ((A * W / Q) - (W / (A * Q))));
                        ret = MIN_FREQ * (double)(Math.Log10(Math.Sqrt(Math.Pow(num2 / num, 2) + Math.Pow(num3 / num, 2))));
                    }
                    else if (FilterType == 2)  //filtro passa basso
                    {
                        num = (double)(Math.Pow(1 - A * Math.Pow(W, 2), 2) + A * Math.Pow(W / Q, 2));
                        num2 = (double)(A * ((A - Math.Pow(W, 2)) * (1 - A * Math.Pow(W, 2)) + A * Math.Pow(W / Q, 2)));
                        num3 = (double)(A * W * (Math.Sqrt(A) / Q) * (1 - A) * (1 + Math.Pow(W, 2)));
                        ret = MIN_FREQ * (double)(Math.Log10(Math.Sqrt(Math.Pow(num2 / num, 2) + Math.Pow(num3 / num, 2))));
                    }
                    else if (FilterType == 3)  //filtro passa banda
                    {
                        num2 = (double)(A * ((1 - A * Math.Pow(W, 2)) * (A - Math.Pow(W, 2)) + Math.Pow(Math.Sqrt(A) / Q * W, 2)));
                        num3 = (double)(A * (W * (Math.Sqrt(A) / Q) * (A - 1 + Math.Pow(W, 2) * (A - 1))));
                        num = (double)(Math.Pow(A - Math.Pow(W, 2), 2) + Math.Pow(Math.Sqrt(A) / Q * W, 2));
                        ret = MIN_FREQ * (double)(Math.Log10(Math.Sqrt(Math.Pow(num2 / num, 2) + Math.Pow(num3 / num, 2))));
                    }
                    else if (FilterType == 5)   //filtro notch
                    {
                        num2 = (double)(1 - Math.Pow(W, 2));
                        // Types 5 and 6 use a fixed 0.7 in place of Q and ignore boost.
                        num3 = (double)(-(W / 0.7));
                        num = (double)(Math.Pow(1 - Math.Pow(W, 2), 2) + Math.Pow(W / 0.7, 2));
                        ret = MIN_FREQ * (double)(Math.Log10(Math.Sqrt(Math.Pow(num2 / num, 2) + Math.Pow(num3 / num, 2))));
                    }
                    else if (FilterType == 6)    //filtro stop banda
                    {
                        num2 = Math.Pow(W, 2) * (Math.Pow(W, 2) - 1);
                        num3 = (W / 0.7) * Math.Pow(W, 2);
                        num = (double)(Math.Pow(1 - Math.Pow(W, 2), 2) + Math.Pow(W / 0.7, 2));
                        ret = MIN_FREQ * (double)(Math.Log10(Math.Sqrt(Math.Pow(num2 / num, 2) + Math.Pow(num3 / num, 2))));
                    }
                    else if (FilterType == 7)     //filtro passa tutto
                    {
                        // At W=1 this gives 20·log10(1/√2) ≈ −3.01 dB plus boost.
                        ret = MIN_FREQ * (double)(Math.Log10(1 / Math.Sqrt(1 + Math.Pow(W, 4)))) + boost;
                    }
                    // Results are limited to ±30 dB.
                    if (ret > 30)
                        ret = 30;
                    else if (ret < -30)
                        ret = -30;
                    return ret;

                }
                catch 
                {
                    return 0; 
                }
            }
            else
                return 0;
        }
    }
}
