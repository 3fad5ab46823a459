/*
 * Draws a WPF frequency-response editor for a set of parametric filters and lets the user drag
 * handles to change the frequency, boost and slope of one filter. ItemsSource supplies the
 * filters. Each filter is tracked in _itemsSource, subscribed to for changes and handed to a
 * FilterRenderer hosted in the template's PART_MAIN grid. Any filter or collection change calls
 * PlotData, which redraws the curves and moves the drag handles onto the enabled filter. Mouse
 * moves are hit-tested against the PART_DRAG_* elements to pick a DragSide, and that side stays
 * fixed until the button is released. DrawAxis rebuilds the log-frequency grid in PART_AXIS
 * whenever the control is loaded, resized or recoloured.
 */
using MelviLix.Audio.Components;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Core.Framework.Utility;

namespace UIControl
{
    /// <summary>
    /// Template parts are looked up by name in OnApplyTemplate. PART_DRAG and PART_DRAG_Q are used
    /// without null checks, so the template must supply them.
    /// </summary>
    public class AudioFilterControlV2 : Control
    {
        private const int STEP = 1024;
        private const int MAX_BOOST = 15;
        private const int MIN_BOOST = -15;
        /// <summary>
        /// The frequency range spans exactly three decades: log10(20) is about 1.301 and
        /// log10(20000) is about 4.301. Mouse X, handle X and the axis grid are all placed on that
        /// log scale.
        /// </summary>
        private const double MAX_FREQ = 20000;
        private const double MIN_FREQ = 20;
        private const double ENABLED_FILTER_OPACITY = 0.8;
        private const double DISABLED_FILTER_OPACITY = 0.3;
        private const double ENABLED_LAYER_OPACITY = 1.0;
        private const double DISABLED_LAYER_OPACITY = 0.3;
        /// <summary>
        /// Shared by all instances so that each constructed control takes the next number as its
        /// id.
        /// </summary>
        private static int count = 0;
        private int id = 0;
        /// <summary>
        /// Hosted as a child of PART_MAIN. It holds the same filters as _itemsSource, because every
        /// add and remove updates both.
        /// </summary>
        private FilterRenderer m_Renderer = new FilterRenderer();
        private Grid _grdFilter = null;
        private Grid _grdaxis= null;
        private Grid _grdroot= null;
        private Grid _grdSigleFilter = null;
        private FrameworkElement _partEvent = null;
        private FrameworkElement _partDragContainer;
        private FrameworkElement _partDragLeft;
        private FrameworkElement _partDragRight;
        private FrameworkElement _partDragUp;
        private FrameworkElement _partDragDown;
        private FrameworkElement _partDragAll;
        private FrameworkElement _partDragQ;
        /// <summary>
        /// Filters currently subscribed to and handed to the renderer. This list is a separate
        /// copy, so it can still be unhooked after the bound source has changed or been cleared.
        /// </summary>
        private List<IParametricFilter> _itemsSource = new List<IParametricFilter>();

        static AudioFilterControlV2()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioFilterControlV2), new FrameworkPropertyMetadata(typeof(AudioFilterControlV2)));
        }

        public AudioFilterControlV2()
        {
            this.id = count++;

        }

        public override void OnApplyTemplate()
        {
            // Every named part is looked up again here, because the template can be applied more
            // than once.
            base.OnApplyTemplate();
            Name.ToString();
            Thumb testThumb = new Thumb();
            if (_grdFilter != null)
            {
                if (_grdFilter.Children.Contains(m_Renderer))
                {

                }
                // The renderer is removed from the previous main grid first, so it is not left as
                // a child of a grid from an earlier template when it is added to the new one.
                _grdFilter.Children.Remove(m_Renderer);
            }
            if (_grdaxis != null)
            {
                // The Loaded handler is removed before it is added again further down, so that
                // reapplying the template never leaves two subscriptions that draw the axis twice.
                this.Loaded -= new RoutedEventHandler(AudioFilterControl_Loaded);
            }
            _grdroot = this.Template.FindName("PART_ROOT", this) as Grid;
            _grdaxis = this.Template.FindName("PART_AXIS", this) as Grid;
            _grdSigleFilter = this.Template.FindName("PART_SINGLEFILTER", this) as Grid;
            _grdFilter = this.Template.FindName("PART_MAIN", this) as Grid;
            _partEvent = this.Template.FindName("PART_EVENT", this) as FrameworkElement;

            _partDragContainer = this.Template.FindName("PART_DRAG", this) as FrameworkElement;
            _partDragLeft = this.Template.FindName("PART_DRAG_LEFT", this) as FrameworkElement;
            _partDragRight = this.Template.FindName("PART_DRAG_RIGHT", this) as FrameworkElement;
            _partDragUp = this.Template.FindName("PART_DRAG_UP", this) as FrameworkElement;
            _partDragDown = this.Template.FindName("PART_DRAG_DOWN", this) as FrameworkElement;
            _partDragAll = this.Template.FindName("PART_DRAG_ALL", this) as FrameworkElement;
            _partDragQ = this.Template.FindName("PART_DRAG_Q", this) as FrameworkElement;
            if (_grdFilter != null)
            {
                _grdFilter.Children.Add(m_Renderer);
            }
            if(_grdaxis != null)
            {
                // The axis needs the laid-out size, so it is drawn once the control is loaded.
                this.Loaded += new RoutedEventHandler(AudioFilterControl_Loaded);
            }

            // DragPartVisibility is copied onto PART_DRAG here, when the template is applied.
            _partDragContainer.Visibility = DragPartVisibility;
            // The colour and drawing-mode callbacks check this flag, so they do not draw before
            // the parts exist.
            isTemplateApplied = true;
        }

        public Visibility DragPartVisibility
        {
            get { return (Visibility)GetValue(DragPartVisibilityProperty); }
            set { SetValue(DragPartVisibilityProperty, value); }
        }

        public static readonly DependencyProperty DragPartVisibilityProperty =
            DependencyProperty.Register("DragPartVisibility", typeof(Visibility),
              typeof(AudioFilterControlV2), new PropertyMetadata(Visibility.Visible, OnDragPartVisibilityPropertyChanged));

        private static void OnDragPartVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnDragPartVisibilityChanged(Visibility oldValue, Visibility newValue)
        {
        }

        /// <summary>
        /// 그릴때 Magnitud, Phase 어떤 방식으로 그릴지 정한다.
        /// </summary>
        public enum DrawMode
        {
            Module = 0,
            Fase = 1
        }

        /// <summary>
        /// In Module mode PlotData draws the combined and per-filter curves. In Fase mode it draws
        /// neither, and only the handles are positioned.
        /// </summary>
        public DrawMode DrawingMode
        {
            get
            {
                return (DrawMode)GetValue(DrawingModeProperty);
            }
            set
            {
                SetValue(DrawingModeProperty, value);
            }
        }
        public static readonly DependencyProperty DrawingModeProperty = DependencyProperty.Register("DrawingMode", typeof(DrawMode),
            typeof(AudioFilterControlV2), new PropertyMetadata(DrawMode.Module, OnDrawingModePropertyChanged));

        private static void OnDrawingModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControlV2 source = sender as AudioFilterControlV2;
            if (null != source)
                source.OnDrawingModeChanged((DrawMode)e.OldValue, (DrawMode)e.NewValue);
        }
        /// <summary>
        /// Changing the mode causes a full redraw once the template parts are available.
        /// </summary>
        private void OnDrawingModeChanged(DrawMode oldValue, DrawMode newValue)
        {
            if (isTemplateApplied)
            {
                PlotData(true);

            }
        }

        public IEnumerable<IParametricFilter> ItemsSource
        {
            get { return (IEnumerable<IParametricFilter>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<IParametricFilter>),
              typeof(AudioFilterControlV2), new PropertyMetadata(OnItemsSourcePropertyChanged));

        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControlV2 source = sender as AudioFilterControlV2;
            if (null != source)
                source.OnItemsSourceChanged((IEnumerable<IParametricFilter>)e.OldValue, (IEnumerable<IParametricFilter>)e.NewValue);
        }


        private bool isFirstHitTest = true;
        private bool isTemplateApplied = false;
        /// <summary>
        /// Switching sources unhooks the old collection's CollectionChanged handler before hooking
        /// the new one. Because the delegates compare equal by target and method, the freshly
        /// created delegate in the removal still detaches the earlier subscription.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable<IParametricFilter> oldValue, IEnumerable<IParametricFilter> newValue)
        {
            // Remove handler for oldValue.CollectionChanged
            var oldValueINotifyCollectionChanged = oldValue as INotifyCollectionChanged;
            if (null != oldValueINotifyCollectionChanged)
            {
                oldValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(newValueINotifyCollectionChanged_CollectionChanged);
            }
            // Add handler for newValue.CollectionChanged (if possible)
            var newValueINotifyCollectionChanged = newValue as INotifyCollectionChanged;
            if (null != newValueINotifyCollectionChanged)
            {
                newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(newValueINotifyCollectionChanged_CollectionChanged);
            }
            if (ItemsSource != null)
            {
                // Filters from the previous source are unhooked before the new ones are added,
                // so no filter is subscribed twice, and an empty source clears them.
                if (_itemsSource.Count > 0)
                {
                    OnRemoveAction();
                }
                if (ItemsSource.Count() > 0)
                {
                    // Each filter of the new source goes through OnAddAction, so it is tracked,
                    // subscribed and rendered in one step.
                    foreach (var i in newValue)
                        OnAddAction(i);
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

        /// <summary>
        /// Incremental changes to an observable source are mirrored into _itemsSource and the
        /// renderer, and each notification ends with one full redraw.
        /// </summary>
        void newValueINotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_itemsSource == null)
                _itemsSource = new List<IParametricFilter>();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Every item of Add, Remove and Replace notifications is handled. Move is
                    // ignored.
                    foreach (IParametricFilter f in e.NewItems)
                        OnAddAction(f);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IParametricFilter f in e.OldItems)
                        OnRemoveAction(f);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (IParametricFilter f in e.OldItems)
                        OnRemoveAction(f);
                    foreach (IParametricFilter f in e.NewItems)
                        OnAddAction(f);
                    break;
                // Reset unhooks and drops every tracked filter without reading the source again.
                // The list stays empty until later Add notifications arrive.
                case NotifyCollectionChangedAction.Reset:
                    OnResetAction();
                    break;
            }
            PlotData(true);
        }

        /// <summary>
        /// Keeps the three views of a filter in step: the tracking list, the FilterChanged
        /// subscription and the renderer. OnRemoveAction undoes all three, so the two must be
        /// called in pairs.
        /// </summary>
        private void OnAddAction(IParametricFilter filter)
        {
            _itemsSource.Add(filter);
            filter.FilterChanged += new EventHandler<AudioFilterChangedEventArgs<float>>(AudioFilter_FilterChanged);
            m_Renderer.AddFilter(filter);
        }
        private void OnRemoveAction(IParametricFilter filter)
        {
            _itemsSource.Remove(filter);
            filter.FilterChanged -= new EventHandler<AudioFilterChangedEventArgs<float>>(AudioFilter_FilterChanged);
            m_Renderer.RemoveFilter(filter);
        }
        /// <summary>
        /// Unhooks every tracked filter and then clears the list in one go. Clearing happens after
        /// the loop because the loop enumerates _itemsSource.
        /// </summary>
        private void OnRemoveAction()
        {
            foreach (var p in _itemsSource)
            {
                p.FilterChanged -= new EventHandler<AudioFilterChangedEventArgs<float>>(AudioFilter_FilterChanged);
                m_Renderer.RemoveFilter(p);
            }
            _itemsSource.Clear();
        }
        private void OnResetAction()
        {
            foreach (var p in _itemsSource)
            {
                p.FilterChanged -= new EventHandler<AudioFilterChangedEventArgs<float>>(AudioFilter_FilterChanged);
                m_Renderer.RemoveFilter(p); 
            }
            _itemsSource.Clear();
        }

        /// <summary>
        /// Stroke brush for every line DrawAxis creates, so a change only takes effect through a
        /// redraw of the axis.
        /// </summary>
        public SolidColorBrush AxisColor
        {
            get { return (SolidColorBrush)GetValue(AxisColorProperty); }
            set { SetValue(AxisColorProperty, value); }
        }

        public static readonly DependencyProperty AxisColorProperty =
            DependencyProperty.Register("AxisColor", typeof(SolidColorBrush),
              typeof(AudioFilterControlV2), new PropertyMetadata(new SolidColorBrush(Colors.LightGray), OnAxisColorPropertyChanged));

        private static void OnAxisColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControlV2 source = sender as AudioFilterControlV2;
            if (null != source)
                source.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }
        private void OnAxisColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
            if (isTemplateApplied)
                DrawAxis();
        }

        public SolidColorBrush ConvolutionColor
        {
            get { return (SolidColorBrush)GetValue(ConvolutionColorProperty); }
            set { SetValue(ConvolutionColorProperty, value); }
        }

        /// <summary>
        /// This callback goes to OnAxisColorChanged, so setting ConvolutionColor redraws the axis
        /// grid, just as AxisColor does.
        /// </summary>
        public static readonly DependencyProperty ConvolutionColorProperty =
            DependencyProperty.Register("ConvolutionColor", typeof(SolidColorBrush),
              typeof(AudioFilterControlV2), new PropertyMetadata(new SolidColorBrush(Colors.LightGray), OnConvolutionColorPropertyChanged));

        private static void OnConvolutionColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControlV2 source = sender as AudioFilterControlV2;
            if (null != source)
                source.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }
        private void OnConvolutionColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
        }

        /// <summary>
        /// PlotData draws the combined curve with this brush. Its change callback also goes through
        /// OnAxisColorChanged, which redraws only the axis.
        /// </summary>
        public SolidColorBrush ConvolutionBorderColor
        {
            get { return (SolidColorBrush)GetValue(ConvolutionBorderColorProperty); }
            set { SetValue(ConvolutionBorderColorProperty, value); }
        }

        public static readonly DependencyProperty ConvolutionBorderColorProperty =
            DependencyProperty.Register("ConvolutionBorderColor", typeof(SolidColorBrush),
              typeof(AudioFilterControlV2), new PropertyMetadata(new SolidColorBrush(Colors.LightGray), OnConvolutionBorderColorPropertyChanged));

        private static void OnConvolutionBorderColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioFilterControlV2 source = sender as AudioFilterControlV2;
            if (null != source)
                source.OnAxisColorChanged((SolidColorBrush)e.OldValue, (SolidColorBrush)e.NewValue);
        }
        private void OnConvolutionBorderColorChanged(SolidColorBrush oldValue, SolidColorBrush newValue)
        {
        }

        /// <summary>
        /// DrawAxis returns at once here unless PART_AXIS has already been found, so the axis is
        /// normally drawn later, from Loaded or a resize.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            DrawAxis();
        }

        private void AudioFilterControl_Loaded(object sender, RoutedEventArgs e)
        {
            DrawAxis();
        }

        /// <summary>
        /// Any parameter change on a subscribed filter causes a full redraw, so the curves and
        /// handles follow values set from elsewhere as well as from dragging.
        /// </summary>
        private void AudioFilter_FilterChanged(object sender, AudioFilterChangedEventArgs<float> e)
        {
            if (sender != null)
            {

                PlotData(true);
            }
        }

        /// <summary>
        /// Axis and curves depend on ActualWidth and ActualHeight, so both are rebuilt on resize,
        /// but only while at least one filter is tracked.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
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
        /// Pixel offset for the filter's slope at the moment the drag began. DragSide.Q subtracts
        /// it from startPoint so the slope continues from its current value.
        /// </summary>
        double qOffset = 0;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The handling is queued on the dispatcher at Render priority, so it runs after this
            // event handler has returned and reads e from within the queued action.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IParametricFilter obj_parameterfilter = null;
                // Each enabled filter overwrites the previous one, so the last enabled filter in
                // the list is the one edited. With none enabled, nothing happens.
                foreach (var parameterfilter in _itemsSource)
                {
                    if (parameterfilter.IsEnable)
                        obj_parameterfilter = parameterfilter;

                }

                if (obj_parameterfilter != null)
                {
                    Point currentPoint = e.GetPosition(_grdFilter);


                    // The pointer is clamped to the control's size, so a captured drag outside the
                    // control still yields values at the edge of the range.
                    if (currentPoint.X > this.ActualWidth) currentPoint.X = this.ActualWidth;
                    else if (currentPoint.X < 0) currentPoint.X = 0;
                    if (currentPoint.Y > this.ActualHeight) currentPoint.Y = this.ActualHeight;
                    if (currentPoint.Y < 0) currentPoint.Y = 0;

                    // X is mapped across the log range between the two frequency limits and raised
                    // to a power of ten, giving hertz. The (int) cast truncates, for example
                    // 1234.9 becomes 1234.
                    int freq = (int)Math.Pow(10, Utilits.map(this.ActualWidth, 0, Math.Log10(MAX_FREQ), Math.Log10(MIN_FREQ), currentPoint.X));
                    float boost = (float)Utilits.map(0, this.ActualHeight, MAX_BOOST, MIN_BOOST, currentPoint.Y);

                    // Boost is capped at the filter's own maximum; no lower bound is applied here.
                    if (boost > obj_parameterfilter.Boost.Maximum)
                        boost = (float)obj_parameterfilter.Boost.Maximum;

                    Point currentQPoint;
                    // The Q handle sits at the negated boost shifted by 6. Positive boosts use
                    // -boost + 6 and negative boosts use -boost - 6, and the result goes through
                    // the same boost-to-height mapping as the horizontal grid lines.
                    if (boost >= 0)
                        currentQPoint = new Point(currentPoint.X, Utilits.map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -boost + 6));
                    else
                        currentQPoint = new Point(currentPoint.X, Utilits.map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -boost - 6));
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {

                        // Capturing the mouse keeps move events arriving while the button is held,
                        // even when the pointer leaves the control.
                        Mouse.Capture(this);
                        // Only the first move with the button down hit-tests for a handle and
                        // records the start point and slope offset. Later moves keep that
                        // dragSide, so the drag stays on the same handle.
                        if (isFirstHitTest)
                        {
                            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(myCallback), new PointHitTestParameters(currentPoint));
                            startPoint = e.GetPosition(_grdFilter);
                            // This call and the one for DragSide.Q use the same two ranges in
                            // swapped order. The slope captured here converts to a pixel offset,
                            // and that offset is added back when the drag distance is converted
                            // into a new slope.
                            qOffset = (float)Utilits.map(10, 0.1, 140, 0, obj_parameterfilter.Slope.Value);
                        }

                        // Left and Right change only frequency, Up and Down only boost, and All
                        // both. With None, no value changes, but the handles are still moved.
                        switch (dragSide)
                        {
                            case DragSide.All:
                                obj_parameterfilter.Frequency.Value = freq;
                                obj_parameterfilter.Boost.Value = boost;
                                break;
                            case DragSide.Left:
                                obj_parameterfilter.Frequency.Value = freq;
                                break;
                            case DragSide.Right:
                                obj_parameterfilter.Frequency.Value = freq;
                                break;
                            case DragSide.Up:
                                obj_parameterfilter.Boost.Value = boost;
                                break;
                            case DragSide.Down:
                                obj_parameterfilter.Boost.Value = boost;
                                break;
                            case DragSide.Q:
                                obj_parameterfilter.Slope.Value = (float)Utilits.map(140, 0, 10, 0.1, currentPoint.X - (startPoint.X - qOffset));
                                break;

                        }

                        MoveDragPart(currentPoint, currentQPoint, dragSide, false);
                        isFirstHitTest = false;

                    }
                    else
                    {
                        // Releasing the button resets the state for the next press and hides both
                        // handles, because MoveDragPart collapses them when isVisible is false. It
                        // also ends the capture.
                        isFirstHitTest = true;
                        dragSide = DragSide.None;
                        MoveDragPart(currentPoint, currentQPoint, dragSide, true);
                        Mouse.Capture(null);
                    }
                }
                else
                {

                }
                e.Handled = true;
            }), System.Windows.Threading.DispatcherPriority.Render, new object[0]);
        }

        /// <summary>
        /// Identifies which handle a drag started on. It selects both the parameters changed in
        /// OnMouseMove and the axes along which MoveDragPart moves the handles.
        /// </summary>
        enum DragSide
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
        /// Passed to VisualTreeHelper.HitTest. It is called for each visual under the point, and
        /// HitTestCommand decides whether to stop there.
        /// </summary>
        HitTestResultBehavior myCallback(HitTestResult result)
        {
            return HitTestCommand(result.VisualHit);
        }

        /// <summary>
        /// The first visual hit that is one of the drag parts sets dragSide and stops the hit test.
        /// Any other visual lets it continue, and dragSide then keeps its previous value, None
        /// after a release.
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
            return HitTestResultBehavior.Continue;
        }

        private DragSide dragSide;

        private Point startPoint;

        /// <summary>
        /// Draws the combined curve first and then each filter over it. Every call in the shown
        /// code passes redrawAll as true, so disabled filters are drawn too, at lower opacity.
        /// </summary>
        private void PlotData(bool redrawAll)
        {
            if (_grdFilter != null)
            {
                if (m_Renderer != null)
                {
                    if (DrawingMode == DrawMode.Fase)
                    {
                    }
                    else
                        m_Renderer.Draw(null, ConvolutionBorderColor, 1.5, 1, false);
                    foreach (var filter in _itemsSource)
                    {
                        if (filter.IsEnable || redrawAll)
                        {
                            // Each filter gets a new white brush, so the opacity set on it affects
                            // only that filter's curve.
                            SolidColorBrush mySolidColorBrush = new SolidColorBrush(Colors.White);

                            if (filter.IsEnable)
                                mySolidColorBrush.Opacity = ENABLED_FILTER_OPACITY;
                            else
                                mySolidColorBrush.Opacity = DISABLED_FILTER_OPACITY;

                            if (DrawingMode == DrawMode.Fase)
                            {
                            }
                            else
                                m_Renderer.Draw(filter, mySolidColorBrush, mySolidColorBrush, 1, 1, false);

                            // Frequency and boost are mapped to pixels with the same ranges
                            // OnMouseMove uses in reverse. When a value is set by dragging, the
                            // handle lands back under the pointer.
                            double freq = Utilits.map(Math.Log10(MAX_FREQ), Math.Log10(MIN_FREQ), this.ActualWidth, 0, Math.Log10(filter.Frequency.Value));
                            double boost = Utilits.map(filter.Boost.Maximum, filter.Boost.Minimum, 0, this.ActualHeight, filter.Boost.Value);
                            double boost_q;
                            if (filter.Boost.Value >= 0)
                                boost_q = Utilits.map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -filter.Boost.Value + 6);
                            else
                                boost_q = Utilits.map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, -filter.Boost.Value - 6);
                            // Handles follow only enabled filters. With several enabled filters,
                            // the last one drawn decides where they end up, which matches the
                            // filter OnMouseMove edits.
                            if(filter.IsEnable)
                                MoveDragPart(new Point(freq, boost), new Point(freq, boost_q), DragSide.All, true);
                        }
                        else
                        {
                            m_Renderer.SetOpacity(filter, DISABLED_LAYER_OPACITY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds every line in PART_AXIS from the current size. The result is a
        /// horizontal centre line, vertical frequency lines and horizontal boost lines, all in
        /// AxisColor.
        /// </summary>
        private void DrawAxis()
        {
            if (_grdaxis == null)
                return;

            IList<Line> lines = new List<Line>();
            lines.Add(new Line());
            lines[0].X1 = 0;
            lines[0].X2 = this.ActualWidth;
            lines[0].Y1 = this.ActualHeight / 2;
            lines[0].Y2 = this.ActualHeight / 2;
            lines[0].Stroke = AxisColor;
            _grdaxis.Children.Clear();
            _grdaxis.Children.Add(lines[0]);

            // totalfreqPoint is log10(i / 20) * 20, which gives 0 at 20 Hz, 20 at 200 Hz, 40 at
            // 2000 Hz and 60 at 20000 Hz. That 60 is the upper end passed here for mapping onto
            // the width.
            int txtIdx = 60;
            int idx = 1;
            double totalfreqPoint = 0;
            int d = 1;

            // The step grows with each decade. Starting at 20, d becomes 10 (20 to 90), then 100
            // (100 to 900), then 1000 (1000 to 9000), then 10000 (10000 and 20000). That gives 28
            // vertical lines, and the loop ends when i reaches 30000.
            for (int i = (int)MIN_FREQ; i <= MAX_FREQ; i += d)
            {
                if (i >= 10 && i < 100)
                    d = 10;
                else if (i >= 100 && i < 1000)
                    d = 100;
                else if (i >= 1000 && i < 10000)
                    d = 1000;
                else if (i >= 10000 && i < 100000)
                    d = 10000;

                totalfreqPoint = Math.Log10(i / MIN_FREQ) * MIN_FREQ;
                lines.Add(new Line());
                lines[idx].X1 = Utilits.map(txtIdx, 0, this.ActualWidth, 0, totalfreqPoint);
                lines[idx].X2 = Utilits.map(txtIdx, 0, this.ActualWidth, 0, totalfreqPoint);
                lines[idx].Y1 = 0;
                lines[idx].Y2 = this.ActualHeight;
                lines[idx].StrokeThickness = 1;
                lines[idx].Stroke = AxisColor;
                _grdaxis.Children.Add(lines[idx]);
                ++idx;
            }

            // Lines at -10, -5, 5 and 10 dB. Zero is skipped because the centre line drawn first
            // already marks it, so four lines are added here.
            for (int i = -10; i <= 10; i += 5)
            {
                if (i != 0)
                {
                    double Ypoint = Utilits.map(MAX_BOOST, MIN_BOOST, this.ActualHeight, 0, i);

                    lines.Add(new Line());
                    lines[idx].X1 = 0;
                    lines[idx].X2 = this.ActualWidth;
                    lines[idx].Y1 = Ypoint;
                    lines[idx].Y2 = Ypoint;
                    lines[idx].StrokeThickness = 1;
                    lines[idx].Stroke = AxisColor;

                    _grdaxis.Children.Add(lines[idx]);
                    ++idx;
                }
            }
        }



        /// <summary>
        /// Each handle is centred on its point by subtracting half of its own ActualWidth or
        /// ActualHeight. All moves both handles on both axes, Left and Right move them only
        /// horizontally, Up and Down only vertically, and Q or None leave them where they are.
        /// </summary>
        private void MoveDragPart(Point CurrentPt, Point CurrentQPt, DragSide dragSide, bool isVisible)
        {
            if (isVisible)
            {
                // Both handles are shown together when the container was hidden, which undoes the
                // collapse done on release.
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
                _partDragQ.Visibility = Visibility.Collapsed;
                _partDragContainer.Visibility = Visibility.Collapsed;
            }
        }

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
                _partDragContainer.Visibility = Visibility.Collapsed;
        }

        private void ShowFilter(IParametricFilter filter)
        {
            
        }
    }
}
