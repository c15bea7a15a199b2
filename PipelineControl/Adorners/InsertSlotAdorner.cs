using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Adorners
{
    /// <summary>
    /// Draws the insertion marker of a drag over an items control, before or after one of its
    /// item containers. It puts itself on the items control's adorner layer.
    /// </summary>
    public abstract class InsertSlotAdorner : Adorner, IDisposable
    {
        protected InsertSlotAdorner(ItemsControl itemsControl)
            : base(itemsControl)
        {
            IsHitTestVisible = false;
            layer = AdornerLayer.GetAdornerLayer(itemsControl);
            if (layer != null)
            {
                layer.Add(this);
            }
        }

        public Brush Fill
        {
            get { return fill; }
            set { fill = value; InvalidateVisual(); }
        }

        public UIElement ItemToDrawSlotNear
        {
            get { return itemToDrawSlotNear; }
            set { itemToDrawSlotNear = value; InvalidateVisual(); }
        }

        public SlotPosition SlotPosition
        {
            get { return slotPosition; }
            set { slotPosition = value; InvalidateVisual(); }
        }

        /// <summary>
        /// The marker's rectangle, given the item's bounds in the items control.
        /// </summary>
        protected abstract Rect GetSlotRect(Rect itemBounds);

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (itemToDrawSlotNear == null || !AdornedElement.IsAncestorOf(itemToDrawSlotNear))
            {
                return;
            }

            Point origin = itemToDrawSlotNear.TransformToAncestor(AdornedElement).Transform(new Point());
            drawingContext.DrawRectangle(fill, null, GetSlotRect(new Rect(origin, itemToDrawSlotNear.RenderSize)));
        }

        public void Dispose()
        {
            if (layer != null)
            {
                layer.Remove(this);
                layer = null;
            }
        }

        protected const double Thickness = 2;

        private AdornerLayer layer;
        private Brush fill = Brushes.Black;
        private UIElement itemToDrawSlotNear;
        private SlotPosition slotPosition;
    }

    /// <summary>
    /// A horizontal line above or below an item of a vertically stacked list.
    /// </summary>
    public class HorizontalInsertSlotAdorner : InsertSlotAdorner
    {
        public HorizontalInsertSlotAdorner(ItemsControl itemsControl)
            : base(itemsControl)
        {
        }

        protected override Rect GetSlotRect(Rect itemBounds)
        {
            double y = SlotPosition == SlotPosition.Before ? itemBounds.Top : itemBounds.Bottom;
            return new Rect(itemBounds.Left, y - Thickness / 2, itemBounds.Width, Thickness);
        }
    }

    /// <summary>
    /// A vertical line left or right of an item of a horizontally laid out list.
    /// </summary>
    public class VerticalInsertSlotAdorner : InsertSlotAdorner
    {
        public VerticalInsertSlotAdorner(ItemsControl itemsControl)
            : base(itemsControl)
        {
        }

        protected override Rect GetSlotRect(Rect itemBounds)
        {
            double x = SlotPosition == SlotPosition.Before ? itemBounds.Left : itemBounds.Right;
            return new Rect(x - Thickness / 2, itemBounds.Top, Thickness, itemBounds.Height);
        }
    }
}
