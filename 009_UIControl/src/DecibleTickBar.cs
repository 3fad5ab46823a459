/*
 * TickBar that draws no ticks and instead writes three dB labels: Maximum near the top, Minimum
 * near the bottom and 0 dB between them. It finds a Track among its parent Grid's children so the
 * labels can be inset by half the thumb height.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;
using Core.Framework.Utility;
using MelviLix.Audio.Components;

namespace UIControl
{
    public class DecibleTickBar : TickBar
    {
        #region consts
        private const int TXT_HEIGHT = 10;
        #endregion

        protected override void OnRender(DrawingContext dc)
        {
            // Takes the first Track in the parent Grid; with no Grid parent or no Track the thumb
            // height counts as 0.
            Grid _panel = VisualParent as Grid;
            Track _track = null;
            if (_panel != null)
            {
                foreach (UIElement _elem in _panel.Children)
                {
                    if(_elem is Track)
                    {
                        _track = _elem as Track;
                        break;
                    }
                }
            }


            // A negative x puts the labels left of the tick bar's own box; the Minimum label sits
            // 5 further left.
            double _x = -25;

            FormattedText _formattedText = null;

            double _thumbHeight = (_track != null && _track.Thumb != null) ? _track.Thumb.Height : 0;

            double _top = Utilits.map(Maximum, Minimum, 0, ActualHeight, Maximum);
            double _bott = Utilits.map(Maximum, Minimum, 0, ActualHeight, Minimum);
            // Insets both ends by half the thumb and shifts them up 5; with a 20-high thumb, _top
            // moves down 5 and _bott moves up 15.
            _top += (_thumbHeight / 2) - 5;
            _bott -= (_thumbHeight / 2) + 5;


            double _zero = Utilits.map(Maximum, Minimum, _top, _bott, 0);
            _formattedText = new FormattedText(Maximum.ToString() + " dB", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.White);
                dc.DrawText(_formattedText, new Point(_x, _top));

                _formattedText = new FormattedText(Minimum.ToString() + " dB", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.White);
                dc.DrawText(_formattedText, new Point(_x - 5, _bott));

                _formattedText = new FormattedText("0 dB", CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 10, Brushes.White);
                dc.DrawText(_formattedText, new Point(_x, _zero));
            
        }
    }
}
