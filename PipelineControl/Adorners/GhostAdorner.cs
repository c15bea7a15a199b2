/*
 * Paints a rectangle of AdornerWidth by AdornerHeight at Left/Top, in the adorned element's
 * coordinates. By default it is filled with a live brush of the element itself. The constructor
 * joins the given layer, and Dispose leaves it. Each setter invalidates the visual so the next
 * render uses the new value. Width and height start at zero, so nothing shows until both are set.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Adorners
{
    /// <summary>
    /// Draws a picture of the adorned element at Left/Top (relative to it) while it is dragged.
    /// </summary>
    public class GhostAdorner : Adorner, IDisposable
    {
        public GhostAdorner(UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement)
        {
            // Hit tests pass through the ghost to the elements beneath the cursor.
            IsHitTestVisible = false;
            this.layer = layer;
            if (layer != null)
            {
                layer.Add(this);
            }
        }

        public double AdornerWidth
        {
            get { return width; }
            set { width = value; InvalidateVisual(); }
        }

        public double AdornerHeight
        {
            get { return height; }
            set { height = value; InvalidateVisual(); }
        }

        public double Left
        {
            get { return left; }
            set { left = value; InvalidateVisual(); }
        }

        public double Top
        {
            get { return top; }
            set { top = value; InvalidateVisual(); }
        }

        /// <summary>
        /// What is painted in the rectangle.
        /// </summary>
        protected virtual Brush GetBrush()
        {
            // A new brush on each render shows the element as it looks now.
            return new VisualBrush(AdornedElement);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // There is no pen, so no outline is drawn. For example, Left 10, Top 5, width 40 and
            // height 20 draw Rect(10, 5, 40, 20).
            drawingContext.DrawRectangle(GetBrush(), null, new Rect(left, top, width, height));
        }

        public void Dispose()
        {
            if (layer != null)
            {
                layer.Remove(this);
                // Clearing the layer makes a second Dispose do nothing.
                layer = null;
            }
        }

        private AdornerLayer layer;
        private double width;
        private double height;
        private double left;
        private double top;
    }
}
