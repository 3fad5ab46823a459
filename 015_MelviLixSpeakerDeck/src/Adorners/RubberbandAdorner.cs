/*
 * Selects deck entities by dragging a dashed rectangle over the designer canvas. Each move with
 * the left button down captures the mouse, stores the end point, rebuilds the selection and
 * redraws, so the selection follows the band live instead of being settled at release. The start
 * point, given by the creator, stays fixed while the end point tracks the mouse.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;

namespace MelviLix.SpeakerDeck.Adorners
{
    /// <summary>
    /// Draws the band from the start point to the mouse over the canvas and selects, through the
    /// SelectionService, the entities that lie inside it; it removes itself when the button is
    /// released.
    /// </summary>
    public class RubberbandAdorner : Adorner
    {
        private readonly Canvas m_DesignerCanvas;
        private readonly IEnumerable<IDeckEntity> m_Items;
        private readonly Pen m_Pen = new Pen(Brushes.LightSlateGray, 1) { DashStyle = new DashStyle(new double[] { 2 }, 1) };
        private Point? m_StartPoint;
        /// <summary>
        /// Stays null until the first move with the button down, so no band is drawn before then.
        /// </summary>
        private Point? m_EndPoint;

        public RubberbandAdorner(Canvas designerCanvas, Point? dragStartPoint, IEnumerable<IDeckEntity> items)
            : base(designerCanvas)
        {
            m_DesignerCanvas = designerCanvas;
            m_StartPoint = dragStartPoint;
            m_Items = items;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!IsMouseCaptured)
                    CaptureMouse();

                m_EndPoint = e.GetPosition(this);
                UpdateSelection();
                InvalidateVisual();
            }
            else if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
            }

            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
                ReleaseMouseCapture();

            var layer = AdornerLayer.GetAdornerLayer(m_DesignerCanvas);
            if (layer != null)
                layer.Remove(this);

            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Without a background the adorner would not receive the mouse.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            if (m_StartPoint.HasValue && m_EndPoint.HasValue)
                dc.DrawRectangle(Brushes.Transparent, m_Pen, new Rect(m_StartPoint.Value, m_EndPoint.Value));
        }

        private void UpdateSelection()
        {
            var selection = IoC.Get<SelectionService>();
            // Rect from two points orders the corners, so dragging up or left works: start
            // (100,100) and end (40,60) give X 40, Y 60, width 60, height 40.
            var band = new Rect(m_StartPoint.Value, m_EndPoint.Value);

            // Cleared first so that shrinking the band drops entities it no longer holds; an
            // entity is added only when its whole box lies inside, so a partly covered one stays
            // out.
            selection.ClearSelection();
            foreach (var item in m_Items)
            {
                if (band.Contains(new Rect(item.X, item.Y, item.Width, item.Height)))
                    selection.AddToSelection(item);
            }
        }
    }
}
