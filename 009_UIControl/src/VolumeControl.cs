/*
 * Defines VolumeControl, a RangeBase control whose appearance comes from a default style expected
 * to contain a Slider and a KSpinControl, adding EditingColor and StringFormat dependency
 * properties registered in its static constructor. Also defines SliderDecibleTickBar, a tick bar
 * that draws maximum, minimum and "0 dB" labels next to a slider Track found in the same Grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Core.Framework.Utility;

namespace UIControl
{
    /// <summary> Основной класс пользовательского компонента. </summary>
    [TemplatePart(Name="PART_SLIDER", Type=typeof(Slider))]
    [TemplatePart(Name = "PART_SPIN", Type = typeof(KSpinControl))]
    public class VolumeControl : RangeBase
    {
        public static DependencyProperty EditingColorProperty;
        public static DependencyProperty StringFormatProperty;

        private static void OnRealValPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            VolumeControl myCustomNumeric = source as VolumeControl;

            if (myCustomNumeric != null)
            {
                myCustomNumeric.OnValueChanged((double)e.OldValue, (double)e.NewValue);
            }
        }
        #region Properties
        /// <summary> Специальная кисть для редактирования </summary>
        public Brush EditingColor
        {
            get { return (Brush)GetValue(EditingColorProperty); }
            set { SetValue(EditingColorProperty, value); }
        }

        /// <summary> Строка форматирования значения </summary>
        public string StringFormat
        {
            get { return (string)GetValue(StringFormatProperty); }
            set { SetValue(StringFormatProperty, value); }
        }
        #endregion
        #region Constructors
        /// <summary> Конструктор класса. </summary>
        static VolumeControl()
        {
            // Properties are registered in the static constructor, which runs before any instance
            // is created or any member of the type is first used.
            EditingColorProperty = DependencyProperty.Register("EditingColor", typeof(Brush), typeof(VolumeControl),
                                                        new FrameworkPropertyMetadata(new SolidColorBrush(System.Windows.Media.Colors.Aqua)));


            // The default "F2" is a fixed-point format with two decimals, so 3.14159 shows as
            // 3.14.
            StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(VolumeControl),
                                                                new FrameworkPropertyMetadata("F2"));

            // Points WPF at the style keyed by VolumeControl, which supplies the template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VolumeControl),
               new FrameworkPropertyMetadata(typeof(VolumeControl)));
        }

        /// <summary> Конструктор класса. </summary>
        public VolumeControl()
        {

        }
        #endregion
        #region Methods
        /// <summary> Метод, вызываемый при применении шаблона. </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        #endregion
    }

    public class SliderDecibleTickBar : TickBar
    {
        private const int TXT_HEIGHT = 10;
        protected override void OnRender(DrawingContext dc)
        {
            // The tick bar must sit in a Grid that also holds a Track; otherwise track stays null
            // and reading track.Thumb below throws NullReferenceException.
            Grid gr = this.VisualParent as Grid;
            Track track = null;
            if(gr!=null)
            foreach(var el in gr.Children)
            {
                if (el is Track)
                {
                    track = el as Track;               
                    break;
                }
            }
           
            double range = Maximum - Minimum;

            double Ydown = -25;
            FormattedText text = null;
            // Label positions are derived from Maximum and Minimum over ActualHeight, then shifted
            // by half the thumb height and 5 units so the labels line up with the thumb's extreme
            // positions.
            var MaxPosition = Utilits.map(Maximum, Minimum, 0, this.ActualHeight, Maximum) + track.Thumb.Height / 2 -5;
            var MinPosition = Utilits.map(Maximum, Minimum, 0, this.ActualHeight, Minimum) - track.Thumb.Height / 2-5;
            // The "0 dB" position is computed from the two label positions rather than from the
            // raw height, so it moves along with them.
            var MidPosition = Utilits.map(Maximum, Minimum, MaxPosition, MinPosition, 0);
            text = new FormattedText(Maximum.ToString()+" dB", System.Globalization.CultureInfo.CurrentUICulture
                    , FlowDirection.LeftToRight, new Typeface("Verdana"), TXT_HEIGHT, Brushes.White);
            // Ydown is passed as the X coordinate, placing the labels 25 units to the left of the
            // tick bar; the minimum label is shifted 5 units further left.
            dc.DrawText(text, new Point(Ydown, MaxPosition));

            text = new FormattedText(Minimum.ToString()+" dB", System.Globalization.CultureInfo.CurrentUICulture
                        , FlowDirection.LeftToRight, new Typeface("Verdana"), TXT_HEIGHT, Brushes.White);
            dc.DrawText(text, new Point(Ydown - 5, MinPosition));

            text = new FormattedText("0 dB", System.Globalization.CultureInfo.CurrentUICulture
                                        , FlowDirection.LeftToRight, new Typeface("Verdana"), TXT_HEIGHT, Brushes.White);
            dc.DrawText(text, new System.Windows.Point(Ydown, MidPosition));
        }
    }

}
