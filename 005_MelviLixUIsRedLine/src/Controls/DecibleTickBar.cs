/*
 * Draws three decibel labels beside a slider track instead of tick marks: Maximum at the top,
 * Minimum at the bottom and "0 dB" between them. It finds the sibling Track in the parent Grid so
 * the end labels can be inset by half the thumb height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Core.Framework.Utility;

namespace MelviLix.UIs.RedLine.Controls
{
    public class DecibleTickBar : TickBar
    {
        /// <summary>
        /// Half of this is subtracted from each y so the 10-point text is vertically centred on its
        /// position.
        /// </summary>
        private const int TXT_HEIGHT = 10;
        protected override void OnRender(DrawingContext dc)
        {
            Grid parent = (this.VisualParent as Grid);
            Track trackSlider = null;

            if (null != parent)
            {
                // The first Track found is used, and its thumb height aligns the end labels with
                // the thumb's centre at each extreme.
                foreach (UIElement u in parent.Children)
                {
                    if (u is Track)
                    {
                        trackSlider = (u as Track);
                        break;
                    }
                }
            }

            double k = Maximum - Minimum;
            // Every label starts 25 units left of the tick bar's origin.
            double ty = -25;

            FormattedText formattedText = null;

            double startY = Utilits.map(Maximum, Minimum, 0, ActualHeight, Maximum) + trackSlider.Thumb.Height / 2 - TXT_HEIGHT/2;
            double endY = Utilits.map(Maximum, Minimum, 0, ActualHeight, Minimum) - trackSlider.Thumb.Height / 2 - TXT_HEIGHT / 2;
            double half = Utilits.map(Maximum, Minimum, startY, endY, 0);

            formattedText = new FormattedText(Maximum.ToString() + " dB",
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                10,
                Brushes.White);

            dc.DrawText(formattedText, new Point(ty, startY));

            formattedText = new FormattedText(Minimum.ToString() + " dB",
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                10,
                Brushes.White);

            // The Minimum label sits 5 units further left than the other two.
            dc.DrawText(formattedText, new Point(ty - 5, endY));

            formattedText = new FormattedText("0 dB",
                System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                10,
                Brushes.White);

            dc.DrawText(formattedText, new Point(ty, half));

        }
    }
}
