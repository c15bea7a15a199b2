using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Adorners
{
    /// <summary>
    /// Draws the Fill brush (a copy or "no drop" icon) at Left/Top as the cursor of an outside drop.
    /// </summary>
    public class DragCursorAdorner : GhostAdorner
    {
        public DragCursorAdorner(UIElement adornedElement, AdornerLayer layer)
            : base(adornedElement, layer)
        {
        }

        public Brush Fill
        {
            get { return fill; }
            set { fill = value; InvalidateVisual(); }
        }

        protected override Brush GetBrush()
        {
            return fill;
        }

        private Brush fill;
    }
}
