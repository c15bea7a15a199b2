using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// Implementation of IScrollInfo for custom tab panel
    /// </summary>
    public class ScrollInfo : IScrollInfo
    {
        /// <summary>
        /// Null until a ScrollViewer assigns ScrollOwner; while null no scroll-info invalidation or
        /// redraw is requested.
        /// </summary>
        private ScrollViewer scrollOwner;
        private bool canVScroll = false;
        private bool canHScroll = false;
        private UIElement scrollableElement;

        /// <summary>
        /// The element must itself implement IScrollInfo, so this object can track offsets on its
        /// behalf; any other element is rejected here.
        /// </summary>
        public ScrollInfo(UIElement scrollableElement)
        {
            if ((scrollableElement as IScrollInfo) == null)
            {
                throw new ArgumentException("scrollableElement must implement {0}", typeof(IScrollInfo).ToString());
            }

            this.scrollableElement = scrollableElement;
        }


        private Size extent = new Size(0, 0);

        /// <summary>
        /// Update the total size of the extent.
        /// </summary>
        /// <param name="newExtent">New value.</param>
        public void UpdateExtent(Size newExtent)
        {
            bool changed = false;

            // MeasureOverride can return infinite size, so fix it to 0
            if (double.IsInfinity(newExtent.Width))
            {
                newExtent.Width = 0;
            }
            if (double.IsInfinity(newExtent.Height))
            {
                newExtent.Height = 0;
            }

            // Size equality compares both dimensions, so an unchanged extent queues no extra
            // dispatcher work.
            if (extent != newExtent)
            {
                extent = newExtent;
                changed = true;
            }

            if (changed)
            {
                InvalidateScrollInfo();
            }

        }

        /// <summary>
        /// Offsets are stored as fractions of the scrollable range, not in pixels. For example, an
        /// offset of 50 over a range of 200 is stored as 0.25 and is read back as 100 if the range
        /// grows to 400.
        /// </summary>
        private Vector scrollOffsetPercent = new Vector(0, 0);
        private Size viewport = new Size(0, 0);

        /// <summary>
        /// Update the viewable size of the extent.
        /// </summary>
        /// <param name="newViewport">New value.</param>
        public void UpdateViewport(Size newViewport)
        {
            bool changed = false;

            // MeasureOverride can return infinite size, so fix it to 0
            if (double.IsInfinity(newViewport.Width))
            {
                newViewport.Width = 0;
            }
            if (double.IsInfinity(newViewport.Height))
            {
                newViewport.Height = 0;
            }

            if (this.viewport != newViewport)
            {
                viewport = newViewport;
                changed = true;
            }

            if (changed)
            {
                InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Verify that control is in scrolling mode (it has a ScrollOwner)
        /// </summary>
        internal bool IsScrolling
        {
            get { return (this.scrollOwner != null); }
        }

        private void InvalidateScrollInfo()
        {
            if (this.IsScrolling)
            {
                // Posted at Input priority instead of called directly, so the ScrollViewer
                // refreshes after the current layout pass rather than from inside it.
                this.scrollableElement.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate { scrollOwner.InvalidateScrollInfo(); }),
                    System.Windows.Threading.DispatcherPriority.Input, null);
            }
        }


        #region IScrollInfo Members

        public bool CanHorizontallyScroll
        {
            get { return this.canHScroll; }
            set { this.canHScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return this.canVScroll; }
            set { this.canVScroll = value; }
        }

        public double ExtentHeight
        {
            get { return extent.Height; }
        }

        public double ExtentWidth
        {
            get { return this.extent.Width; }
        }

        public double ViewportHeight
        {
            get { return this.viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return this.viewport.Width; }
        }

        /// <summary>
        /// The line step is a fixed 10 device-independent pixels; SetHorizontalOffset clamps it
        /// into range.
        /// </summary>
        public void LineLeft()
        {
            this.SetHorizontalOffset(this.HorizontalOffset - 10);
        }

        public void LineRight()
        {
            this.SetHorizontalOffset(this.HorizontalOffset + 10);
        }

        public void LineUp()
        {
            this.SetVerticalOffset(this.VerticalOffset - 10);
        }

        public void LineDown()
        {
            this.SetVerticalOffset(this.VerticalOffset + 10);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Converts the target bounds into this element's coordinates so they can be compared
            // with a viewport rectangle at the origin.
            rectangle = visual.TransformToAncestor(this.scrollableElement).TransformBounds(rectangle);

            Rect viewRect = new Rect(0, 0, this.viewport.Width, this.viewport.Height);

            // A positive value means the target starts above or left of the view. Subtracting it
            // from the offset brings the target's top-left corner to the view's top-left corner.
            double offsetY = viewRect.Top - rectangle.Top;
            double offsetX = viewRect.Left - rectangle.Left;

            if (!viewRect.Contains(rectangle))
            {
                SetVerticalOffset(VerticalOffset - offsetY);
                SetHorizontalOffset(HorizontalOffset - offsetX);
            }

            // Returns only the size, placed at the origin, not the on-screen position of the
            // revealed area.
            rectangle = new Rect(0, 0, rectangle.Width, rectangle.Height);
            return rectangle;

        }

        public void MouseWheelDown()
        {
            SetVerticalOffset(this.VerticalOffset + 10);
            // SetVerticalOffset already invalidates while scrolling, so this queues a second
            // identical refresh.
            this.InvalidateScrollInfo();
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(this.VerticalOffset - 10);
            this.InvalidateScrollInfo();
        }

        public void MouseWheelLeft()
        {
            SetHorizontalOffset(this.HorizontalOffset - 10);
            this.InvalidateScrollInfo();
        }

        public void MouseWheelRight()
        {
            SetHorizontalOffset(this.HorizontalOffset + 10);
            this.InvalidateScrollInfo();
        }

        /// <summary>
        /// A page is one viewport width; a zero viewport makes paging a no-op.
        /// </summary>
        public void PageLeft()
        {
            SetHorizontalOffset(HorizontalOffset - this.ViewportWidth);
        }

        public void PageRight()
        {
            SetHorizontalOffset(HorizontalOffset + this.ViewportWidth);
        }

        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + this.ViewportHeight);
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - this.ViewportHeight);
        }

        public ScrollViewer ScrollOwner
        {
            get { return this.scrollOwner; }
            set { this.scrollOwner = value; }
        }

        public void SetHorizontalOffset(double offset)
        {
            // Scrollable range, for example extent 500 minus viewport 300 gives 200, so the offset
            // must lie in 0..200.
            double extentWidth = this.extent.Width - this.viewport.Width;

            // if scroll range is < 0 (i.e. the scrolling items fit entirely in the viewport) always
            // set offset to 0
            if (offset < 0 || extentWidth <= 0)
            {
                // This also covers NaN-free negative ranges: when the content fits, every request
                // resets to the start.
                offset = 0;
            }
            else if (offset > extentWidth)
            {
                offset = extentWidth;
            }

            // Convert scroll offset units from pixels into zero-to-one percentage for easier scalability
            // If extentWidth is 0 (no scrolling), the offset will be zero, but we also don't
            // want a divide-by-zero error
            if (extentWidth == 0)
            {
                // Only affects the divisor; offset is already 0 here, so the stored fraction
                // becomes 0.
                extentWidth = 1;
            }
            // Stores a fraction in 0..1, for example 150 / 200 = 0.75.
            this.scrollOffsetPercent.X = offset / extentWidth;

            // If scrolling, call ScrollOwner.InvalidateScrollInfo() to ensure the scroll bars are updated
            // (particularly their enabled/disabled state)
            if (this.IsScrolling)
            {
                this.InvalidateScrollInfo();

                // We also need to invalidate all originating control visuals so they're updated as well
                this.scrollableElement.InvalidateVisual();
            }
        }

        public void SetVerticalOffset(double offset)
        {
            // Same clamping and fraction scheme as the horizontal axis, using height.
            double extentHeight = this.extent.Height - this.viewport.Height;

            // if scroll range is < 0 (i.e. the scrolling items fit entirely in the viewport) always
            // set offset to 0
            if (offset < 0 || extentHeight <= 0)
            {
                offset = 0;
            }
            else if (offset > extentHeight)
            {
                offset = extentHeight;
            }


            // Convert scroll offset units from pixels into zero-to-one percentage for easier scalability
            // If extentHeight is 0 (no scrolling), the offset will be zero, but we also don't
            // want a divide-by-zero error
            if (extentHeight == 0)
            {
                extentHeight = 1;
            }
            this.scrollOffsetPercent.Y = offset / extentHeight;

            // If scrolling, call ScrollOwner.InvalidateScrollInfo() to ensure the scroll bars are updated
            // (particularly their enabled/disabled state)
            if (this.IsScrolling)
            {
                this.InvalidateScrollInfo();

                // We also need to invalidate all originating control visuals so they're updated as well
                this.scrollableElement.InvalidateVisual();
            }
        }

        public double HorizontalOffset
        {
            get
            {
                // The range is recomputed on every read, so a stored fraction follows later extent
                // or viewport changes. For example, 0.5 over range 200 gives 100.
                double range = this.extent.Width - this.viewport.Width;
                if (range < 0)
                {
                    range = 0;
                }

                return this.scrollOffsetPercent.X * range;
            }
        }

        public double VerticalOffset
        {
            get
            {
                double range = this.extent.Height - this.viewport.Height;
                if (range < 0)
                {
                    range = 0;
                }

                return this.scrollOffsetPercent.Y * range;
            }
        }

        #endregion
    }

}
