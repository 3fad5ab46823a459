using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using Core.Framework.Utility;
using System.Windows.Media;

namespace UIControl
{
    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:UIControl"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:UIControl;assembly=UIControl"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:KnobControl/>
    ///
    /// </summary>

    /// <summary>
    /// ValueChangedEventHandler: usage: when the knob will start to change value inside a form;
    /// it fire an event 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ValueChangedEventHandler(object sender, RoutedPropertyChangedEventArgs<double> e);

  

    /// <summary>
    /// KnobControl: Knob control based on standard UIControl from Microsoft fro WPF 
    /// This knob control is used to pass some valu ein order and visualize it and increase and decrese
    /// it by dragla a knob; usiale trigger for UserControl with BackGround
    /// Now, as you open this form, there no some new fucntion added
    /// </summary>
    /// 

    [TemplatePart(Name = "PART_Foreground", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Dial", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Background", Type = typeof(FrameworkElement))]
    public class KnobControl : Control, INotifyPropertyChanged
    {
        // protected variable to use this control inside wpf 
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Implemented explicitly, so handlers can only be attached through an
        /// INotifyPropertyChanged reference.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        #region protected variable inside a WPF form
        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">Name of the changed Property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs to raise event including
        /// the name of the changed property</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, e);
        }
        #endregion 


        #region knob control varaible

        FrameworkElement _dial = null;
        FrameworkElement _foreground = null;
        FrameworkElement _background = null;
        public double angle = 0;
        bool TextMode = false;

        public event ValueChangedEventHandler ValueChanged;

        public string StepFormat
        {
            get { return (string)GetValue(StepFormatProperty); }
            set { SetValue(StepFormatProperty, value); }
        }
        public string LogicGroup
        {
            get { return (string)GetValue(LogicGroupProperty); }
            set { SetValue(LogicGroupProperty, value); }
        }
        public bool isLogarithmic
        {
            get { return (bool)GetValue(isLogarithmicProperty); }
            set { SetValue(isLogarithmicProperty, value); }
        }
        public string LogarithmicType
        {
            get { return (string)GetValue(LogarithmicTypeProperty); }
            set { SetValue(LogarithmicTypeProperty, value); }
        }
        public double ZoomMin
        {
            get { return (double)GetValue(ZoomMinProperty); }
            set { SetValue(ZoomMinProperty, value); }
        }
        public bool isValueVisible
        {
            get { return (bool)GetValue(isValueVisibleProperty); }
            set { SetValue(isValueVisibleProperty, value); }
        }
        public string LedMode
        {
            get { return (string)GetValue(LedModeProperty); }
            set { SetValue(LedModeProperty, value); }
        }
        public string Precision
        {
            get { return (string)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }
        public double RealMax
        {
            get { return (double)GetValue(RealMaxProperty); }
            set { SetValue(RealMaxProperty, value); }
        }
        public double RealMin
        {
            get { return (double)GetValue(RealMinProperty); }
            set { SetValue(RealMinProperty, value); }
        }
        public string KnobColor
        {
            get { return (string)GetValue(KnobColorProperty); }
            set { }
        }
        public string TextVal
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public int Address
        {
            get { return (int)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }
        /// <summary>
        /// Val is the dial angle in degrees, clamped to -140..140 by SetControlValue. Rotation is
        /// skipped until OnApplyTemplate has found PART_Dial.
        /// </summary>
        public double Val
        {
            get { return angle; }
            set
            {
                angle = value;

                /*space to change val value only on software not on hardware*/
                if (_dial != null)
                    ruota(angle);


                SetValue(ValProperty, System.Convert.ToDouble(value));
                OnPropertyChanged("Val");
            }
        }


        /// <summary>
        /// The default is NaN, so the first assignment of any number fires
        /// OnRealValPropertyChanged. After that, assigning the same value again fires nothing.
        /// </summary>
        public double RealVal
        {
            get
            {
                return (double)GetValue(RealValProperty);
            }
            set
            {
                SetValue(RealValProperty, value);
                OnPropertyChanged("RealVal");

            }
        }

        public bool CanOpenPrecisView
        {
            get { return (bool)GetValue(CanOpenPrecisViewProperty); }
            set
            {
                SetValue(CanOpenPrecisViewProperty, value);
                OnPropertyChanged("CanOpenPrecisView");
            }
        }

        /// <summary>
        /// These are static, so one drag baseline is shared by every KnobControl instance.
        /// firstTime goes back to true only when a mouse move arrives with the left button
        /// released.
        /// </summary>
        static bool firstTime = true;
        static Point oldPos = new Point();
        static double pixelMax = 0;
        static double pixelMin = 0;
        static double pixelangle = 0;

        #endregion


        #region DependencyProperty
        // Volume Freq
        public static DependencyProperty StepFormatProperty = DependencyProperty.Register("StepFormat", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("1"));
        public static DependencyProperty LogicGroupProperty = DependencyProperty.Register("LogicGroup", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata(""));
        public static DependencyProperty isLogarithmicProperty = DependencyProperty.Register("isLogarithmic", typeof(bool), typeof(KnobControl), new FrameworkPropertyMetadata(false));
        public static DependencyProperty LogarithmicTypeProperty = DependencyProperty.Register("LogarithmicType", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("Freq"));
        public static DependencyProperty ZoomMinProperty = DependencyProperty.Register("ZoomMin", typeof(double), typeof(KnobControl), new FrameworkPropertyMetadata(0.8));
        public static DependencyProperty isValueVisibleProperty = DependencyProperty.Register("isValueVisible", typeof(bool), typeof(KnobControl), new FrameworkPropertyMetadata(true));
        public static DependencyProperty LedModeProperty = DependencyProperty.Register("LedMode", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("Linear"));
        public static DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("{0:0.##}"));
        public static DependencyProperty RealMaxProperty = DependencyProperty.Register("RealMax", typeof(double), typeof(KnobControl), new FrameworkPropertyMetadata(10.0));
        public static DependencyProperty RealMinProperty = DependencyProperty.Register("RealMin", typeof(double), typeof(KnobControl), new FrameworkPropertyMetadata(-10.0));
        public static DependencyProperty KnobColorProperty = DependencyProperty.Register("KnobColor", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("Marine"));
        public static DependencyProperty TextProperty = DependencyProperty.Register("TextVal", typeof(string), typeof(KnobControl), new FrameworkPropertyMetadata("0"));
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(int), typeof(KnobControl), new FrameworkPropertyMetadata(0));
        public static DependencyProperty ValProperty = DependencyProperty.Register("Val", typeof(double), typeof(KnobControl), new FrameworkPropertyMetadata(1.0, new PropertyChangedCallback(OnValPropertyChanged)));
        public static DependencyProperty RealValProperty = DependencyProperty.Register("RealVal", typeof(double), typeof(KnobControl), new FrameworkPropertyMetadata((double)Double.NaN, new PropertyChangedCallback(OnRealValPropertyChanged)));
        public static DependencyProperty CanOpenPrecisViewProperty = DependencyProperty.Register("CanOpenPrecisView", typeof(bool), typeof(KnobControl), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Recomputes the angle from RealVal, so a RealVal set during a drag feeds back into Val.
        /// The event always reports 0 as the old value, not the previous RealVal.
        /// </summary>
        private static void OnRealValPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            KnobControl knob = source as KnobControl;
            knob.SetControlValue(knob.RealVal, 0, false);

            RoutedPropertyChangedEventArgs<double> evt = new RoutedPropertyChangedEventArgs<double>(0, knob.RealVal);
            knob.OnValueChanged(evt);
        }
        #endregion




        private static void OnValPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            KnobControl knob = source as KnobControl;
            knob.angle = (double)e.NewValue;
            if (knob._dial != null)
                knob.ruota(knob.angle);
        }

        static KnobControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KnobControl), new FrameworkPropertyMetadata(typeof(KnobControl)));
        }

        public override void OnApplyTemplate()
        {
            // This is necessary so we get the content of the template:
            base.OnApplyTemplate();
            this.MouseMove += new MouseEventHandler(Knob2_MouseMove);

            //giro knob 
            _dial = Template.FindName("PART_Dial", this) as FrameworkElement;
            if (_dial != null)
            {
                // Rotates the dial about its centre instead of its top-left corner.
                _dial.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            //foreground
            _foreground = Template.FindName("PART_Foreground", this) as FrameworkElement;
            if (_foreground != null)
            {
                // Lets mouse input pass through the foreground layer to the parts beneath it.
                _foreground.IsHitTestVisible = false;


            }

            _background = Template.FindName("PART_Background", this) as FrameworkElement;
        }

        // Method OnValueChanged(RoutedPropertyChangedEventArgs<double> e)
        // Raises a ValueChanged event if one or more of the conditions
        // required to raise a ValueChanged event are met
        //
        // Be sure to call this method anywhere a value changes in order to
        // raise a ValueChanged event .  You should always use this
        // method to raise the ValueChanged event , in case someone overrides
        // this class and wants to block the event by not invoking the base
        // class ' method .
        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<double> e)
        {
            if (ValueChanged != null)
                ValueChanged(this, e);
        }

        

        /// <summary>
        /// if true you change value with mose move of mose pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Knob2_MouseMove(object sender, MouseEventArgs e)
        {
            Window window = Window.GetWindow(this);
            Point point = Mouse.GetPosition(window);

            ScaleTransform scale = new ScaleTransform();

                if (!TextMode)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        // Capture keeps move events arriving while the cursor leaves the knob
                        // during a drag.
                        Mouse.Capture(this);

                        // On the first move of a drag, the current angle is converted into a pixel
                        // offset and the allowed band is fixed around the press point. The local
                        // map divides by 280/70, so an angle of 100 gives 25 px. The band is 70 px
                        // wide, matching the 280° range from -140 to 140.
                        if (firstTime)
                        {
                            oldPos = Mouse.GetPosition(window);
                            pixelangle = map(280, 70, angle);
                            pixelMax = oldPos.Y + 35 + pixelangle;
                            pixelMin = oldPos.Y - 35 + pixelangle;
                            firstTime = false;
                        }

                        // Past the band the angle pins to an end stop. A larger Y, meaning below
                        // the band, gives -140 and a smaller Y gives 140.
                        if (point.Y > pixelMax)
                        {
                            angle = -140;
                        }
                        else if (point.Y < pixelMin)
                        {
                            angle = 140;
                        }
                        else if (point.Y >= pixelMin && point.Y <= pixelMax)
                        {
                            // The inverse scaling, one pixel to 4°. The sign flip makes dragging
                            // upward (smaller Y) raise the angle: 10 px above the reference gives
                            // +40°.
                            angle = map(70, 280, -(point.Y - (oldPos.Y + pixelangle)));

                            if (angle > 140) angle = -140;

                            else if (angle < -140) angle = 140;
                        }


                        if (this.isLogarithmic)
                        {
                            double dbfs;
                            double hz;
                            // Only "Freq" and "Volume" are handled. Any other LogarithmicType
                            // leaves RealVal unchanged while the dial still turns.
                            if (LogarithmicType == "Freq")
                            {
                                // Freq: hz = 20·10^(dbfs/20), so dbfs 0 gives 20 and dbfs 60 gives
                                // 20000. These are the two ends handed to Utilits.map.
                                dbfs = Utilits.map(140, -140, 60, 0, angle);
                                hz = 20 * Math.Pow(10, dbfs / 20);
                                this.RealVal = Utilits.map(20000.0, 20.0, RealMax, RealMin, hz);
                            }
                            else if (LogarithmicType == "Volume")
                            {
                                // Volume: hz = 20·0.65^(dbfs/20), so dbfs 0 gives 20 and dbfs 160
                                // gives 20·0.65^8 ≈ 0.6373. That is the constant passed next.
                                dbfs = Utilits.map(140, -140, 160, 0, angle);
                                hz = 20 * Math.Pow(0.65, dbfs / 20);
                                this.RealVal = Utilits.map(0.63728962578125, 20.0, RealMax, RealMin, hz);
                            }
                        }
                        else
                        {
                            this.RealVal = Utilits.map(140, -140, RealMax, RealMin, angle);

                        }

                        this.ruota(angle);

                    }
                    else if (e.LeftButton == MouseButtonState.Released)
                    {
                        // Releasing capture and resetting firstTime makes the next press take a
                        // new baseline from the current angle.
                        Mouse.Capture(null);
                        Panel.SetZIndex(this, 3);
                        firstTime = true;
                        scale.ScaleX = this.ZoomMin;
                        scale.ScaleY = this.ZoomMin;
                    }
                }
                else
                {
                    Mouse.Capture(null);
                }
        }

        /// <summary>
        /// Requires _dial to be set by OnApplyTemplate. A positive angle turns the dial clockwise.
        /// </summary>
        private void ruota(double angle)
        {
            RotateTransform rotate = new RotateTransform();

            var brush2 = new SolidColorBrush(Colors.Green);

            RadialGradientBrush myBrush = new RadialGradientBrush();
            myBrush.GradientOrigin = new Point(0.75, 0.25);
            myBrush.GradientStops.Add(new GradientStop(Colors.White, 0.0));
            myBrush.GradientStops.Add(new GradientStop(Colors.GreenYellow, 0.6));
            myBrush.GradientStops.Add(new GradientStop(Colors.Green, 1.0));

            rotate.Angle = angle;

            _dial.RenderTransform = rotate;

        }

        /// <summary>
        /// The inverse of the mouse-move mapping: it turns a real value back into an angle. In
        /// logarithmic mode, hz must be positive, or Log10 and Log yield NaN or negative infinity
        /// and the angle becomes non-finite.
        /// </summary>
        public void SetControlValue(double value, int index, bool Mirrorcopy)
        {
            if (this.isLogarithmic)
            {
                double dbfs;
                double hz;

                if (LogarithmicType == "Freq")
                {
                    hz = Utilits.map(RealMax, RealMin, 20000, 20, value);
                    dbfs = 20 * Math.Log10(hz / 20);
                    this.Val = Utilits.map(60, 0, 140, -140, dbfs);
                }
                else if (LogarithmicType == "Volume")
                {
                    hz = Utilits.map(RealMax, RealMin, 0.63728962578125, 20, value);
                    double BASE = 20;
                    double num = hz / BASE;
                    dbfs = 20 * Math.Log(num, 0.65);
                    this.Val = Utilits.map(160, 0, 140, -140, dbfs);
                }

            }
            else
            {
                this.Val = Utilits.map(RealMax, RealMin, 140, -140, value);
            }

            // Values outside RealMin..RealMax would rotate the dial past its stops, so the angle
            // is clamped to ±140.
            if (Val < -140)
            {
                Val = -140;
                value = RealMin;

            }
            else if (Val > 140)
            {
                Val = 140;
                value = RealMax;
            }
        }

        private double map(double scaleMax, double scaleMin, double x)
        {
            double scaleFactor = scaleMax / scaleMin;
            return x / scaleFactor;
        }
    }
}
