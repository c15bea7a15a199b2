/*
 * Lays out ContentControl children whose Content is an IEventItem along a vertical one-day
 * timeline, mapping time to pixels as seconds divided by TimeScale, and serves as its own
 * IScrollInfo for a ScrollViewer, with vertical scrolling only. The scroll position is kept as a
 * fraction of the scroll range, and VerticalOffset is rebuilt from that fraction whenever the
 * extent or viewport changes. Measure and arrange both pass their size through
 * UpdateViewportAndExtent, which sets the extent to a full day's height and notifies the scroll
 * owner. Arrange then places each item at its start time minus the offset. Rendering draws
 * interval labels and grid lines for the visible partitions, repaints an item that runs past
 * midnight at the top, and asks a nested adorner to draw the orange current-frame line and time
 * bubble, which is attached while IsReceivingFrames is true.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Media3D;

using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// Lays out event items along a 24-hour vertical timeline and draws the time intervals.
    /// </summary>
    public class EventPanel : Panel, IScrollInfo
    {
        /// <summary>
        /// Font size passed as the em size to every FormattedText here, both for sizing labels in
        /// TimeTextHeight and TimeTextMaxWidth and for the labels that are drawn.
        /// </summary>
        private const double fontSizeEm = 12.0;
        /// <summary>
        /// Null until a ScrollViewer assigns a non-null value through ScrollOwner; IsScrolling
        /// checks it before any scroll-info notification or redraw that follows an offset change.
        /// </summary>
        private ScrollViewer scrollOwner = null;
        private bool canVScroll = false;
        /// <summary>
        /// Created once and reused across every attach and detach of the adorner layer.
        /// </summary>
        private FrameTimeAdorner frameTimeCodeAdorner;
        /// <summary>
        /// Width follows the viewport width; height is a full day in pixels, 86400 / TimeScale,
        /// which is about 714.05 at the default of 121 seconds per pixel.
        /// </summary>
        private Size extent = new Size(0, 0);
        /// <summary>
        /// Holds fractions from 0 to 1 of the scroll range rather than pixels; only Y is written,
        /// by SetVerticalOffset, and X keeps its initial 0.
        /// </summary>
        private Vector scrollOffsetPercent = new Vector(0, 0);
        /// <summary>
        /// Last size received from measure or arrange, with infinite dimensions already replaced in
        /// UpdateViewportAndExtent.
        /// </summary>
        private Size viewport = new Size(0, 0);
        private readonly Typeface typeface = new Typeface("Arial");

        /// <summary>
        /// Gets the percentage from the top of the container that this event panel is vertically scrolled down.
        /// </summary>
        public double VerticalOffsetPercent
        {
            // Returns the stored fraction, 0 at the top and 1 when scrolled to the bottom, not a
            // value out of 100.
            get { return scrollOffsetPercent.Y; }
        }


        public EventPanel()
            : base()
        {
            // The adorner is only built here; it does not appear until OnPropertyChanged adds it
            // to the adorner layer when IsReceivingFrames becomes true.
            frameTimeCodeAdorner = new FrameTimeAdorner(this);
        }

        #region DEPENDENCY PROPERTIES

        /// <summary>
        /// Identifies the TimeScale dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeScaleProperty =
            EventScheduler.TimeScaleProperty.AddOwner(typeof(EventPanel),
                new FrameworkPropertyMetadata(121.0 /* 121 seconds/pixel */,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the scale used to layout the schedule items.
        /// The scale is expressed in seconds/pixel.
        /// </summary>
        [Description("Gets or sets the scale used to layout the schedule items. The scale is expressed in seconds/pixel.")]
        public double TimeScale
        {
            // Setting a new scale triggers a new measure, arrange and render through the property
            // metadata, and because the offset is stored as a fraction, the same relative position
            // stays in view.
            get { return (double)GetValue(TimeScaleProperty); }
            set { SetValue(TimeScaleProperty, value); }
        }

        /// <summary>
        /// Identifies the DesiredTimeInterval dependency property.
        /// </summary>
        public static readonly DependencyProperty DesiredTimeIntervalProperty =
            EventScheduler.DesiredTimeIntervalProperty.AddOwner(typeof(EventPanel),
                new PropertyMetadata(TimeInterval.SixtyMinutes));

        /// <summary>
        /// Gets or sets a value indicating the desired time interval to display.
        /// </summary>
        public TimeInterval DesiredTimeInterval
        {
            // The enum's integer value is used throughout as a number of seconds per partition,
            // dividing both the 86400-second day and the frame times.
            get { return (TimeInterval)GetValue(DesiredTimeIntervalProperty); }
            set { SetValue(DesiredTimeIntervalProperty, value); }
        }

        /// <summary>
        /// Gets the actual time interval to display after taking the desired time interval and visible areas into account.
        /// </summary>
        public TimeInterval ActualTimeInterval
        {
            get
            {
                // Starts from the desired interval and keeps it when its partitions are at least
                // as tall as a time label.
                TimeInterval result = DesiredTimeInterval;
                int numPartitions = (int)(TotalTime / (int)result);
                // Example: at 121 seconds per pixel the extent is about 714.05 px, so a
                // 3600-second interval gives 24 partitions of about 29.75 px each.
                double partitionHeight = extent.Height / numPartitions;

                if (partitionHeight < TimeTextHeight)
                {
                    // Enum.GetValues returns the values in ascending order, so the first interval
                    // taller than a label is the smallest one that fits. Before the first layout
                    // pass extent.Height is 0, so no interval passes and the desired interval is
                    // returned unchanged.
                    foreach (TimeInterval interval in Enum.GetValues(typeof(TimeInterval)))
                    {
                        numPartitions = (int)(TotalTime / (int)interval);
                        partitionHeight = extent.Height / numPartitions;

                        if (partitionHeight > TimeTextHeight)
                        {
                            result = interval;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Identifies the IsReceivingFrames dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReceivingFramesProperty =
            DependencyProperty.Register("IsReceivingFrames", typeof(bool), typeof(EventPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets a value indicating if the receiver is receiving frames from the pipeline.
        /// </summary>
        public bool IsReceivingFrames
        {
            // Changes are handled in OnPropertyChanged, which attaches or detaches the frame time
            // adorner; the metadata also triggers a new render.
            get { return (bool)GetValue(IsReceivingFramesProperty); }
            set { SetValue(IsReceivingFramesProperty, value); }
        }

        /// <summary>
        /// Identifies the CurrentFrameTime property.
        /// </summary>
        public static readonly DependencyProperty CurrentFrameTimeProperty =
            EventScheduler.CurrentFrameTimeProperty.AddOwner(typeof(EventPanel),
                new FrameworkPropertyMetadata(TimeSpan.FromDays(0), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the current frame time.
        /// </summary>
        public TimeSpan CurrentFrameTime
        {
            // Each change re-renders the panel, and OnRender may then invalidate the adorner that
            // draws this time.
            get { return (TimeSpan)GetValue(CurrentFrameTimeProperty); }
            set { SetValue(CurrentFrameTimeProperty, value); }
        }

        /// <summary>
        /// Last frame write time dependency property.
        /// </summary>
        public static readonly DependencyProperty LastFrameWriteTimeProperty =
            EventScheduler.LastFrameWriteTimeProperty.AddOwner(typeof(EventPanel),
                new FrameworkPropertyMetadata(TimeSpan.FromDays(0), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the last frame write time.
        /// </summary>
        public TimeSpan LastFrameWriteTime
        {
            // Used together with CurrentFrameTime by the adorner to set the thickness of the
            // current-time line and to decide whether that line is in view.
            get { return (TimeSpan)GetValue(LastFrameWriteTimeProperty); }
            set { SetValue(LastFrameWriteTimeProperty, value); }
        }
        #endregion

        /// <summary>
        /// Scrolls so the top of the current time sits at the middle of the viewport. It uses the
        /// frame time while frames are being received and the local time of day otherwise.
        /// </summary>
        public void ScrollToCurrentTime()
        {
            double currentTimeInPixels;
            if (IsReceivingFrames)
            {
                TimeSpan currentTimeSpan = this.CurrentFrameTime;
                currentTimeInPixels = currentTimeSpan.TotalSeconds / TimeScale;
            }
            else
            {
                currentTimeInPixels = DateTime.Now.TimeOfDay.TotalSeconds / TimeScale;
            }
            // The rectangle's top is the time's position relative to the viewport; only that top
            // is used below.
            Rect currentTimeRect = new Rect(0, currentTimeInPixels - VerticalOffset, this.frameTimeCodeAdorner.ActualWidth, this.TimeTextHeight);
            Rect viewportRect = new Rect(0, 0, this.ViewportWidth, this.ViewportHeight);

            double currentViewportCenter = (viewportRect.Top + viewportRect.Bottom) / 2.0;
            // Net effect: the new offset is the time in pixels minus half the viewport height,
            // clamped by SetVerticalOffset. Example: 12:00 at 121 s/px is about 357.02 px, so with
            // a 200 px viewport the offset becomes about 257.02.
            double currentVOffset = currentViewportCenter - currentTimeRect.Top;
            SetVerticalOffset(VerticalOffset - currentVOffset);
        }

        private double PaddingForTimeText
        {
            get
            {
                // Gap in pixels between the label column and the event items; it is also added to
                // the label width when the available width is infinite.
                return 10;
            }
        }

        private double TimeTextHeight
        {
            get
            {
                // Measures a sample label in the panel's typeface and font size; a new
                // FormattedText is built on every read, including on each pass of the loop in
                // ActualTimeInterval.
                FormattedText dummyText = new FormattedText("12:00 AM", System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface, fontSizeEm, Brushes.Black);
                return dummyText.Height;
            }
        }

        private double TimeTextMaxWidth
        {
            get
            {
                FormattedText dummyText = new FormattedText("12:00 AM", System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, typeface,fontSizeEm, Brushes.Black);
                // Widened by a quarter over the sample label's width; the result is the width of
                // the label column and the x at which items start.
                double textWidth = dummyText.WidthIncludingTrailingWhitespace * 1.25;
                return textWidth;
            }
        }

        private double TotalTime
        {
            get
            {
                // Seconds in one day, 86400; every pixel height here is a number of these seconds
                // divided by TimeScale.
                return 1 * (double)TimeSpan.TicksPerDay / TimeSpan.TicksPerSecond;
            }
        }

        private void UpdateViewportAndExtent(Size newViewport)
        {
            // Tracks whether either size changed, so the scroll owner is notified only on a real
            // change.
            bool invalidateScrollInfo = false;
            if (Double.IsInfinity(newViewport.Width))
            {
                // An unconstrained width falls back to just the label column plus padding.
                newViewport.Width = this.TimeTextMaxWidth + PaddingForTimeText;
            }

            if (Double.IsInfinity(newViewport.Height))
            {
                // An unconstrained height falls back to half a day; at 121 s/px that is about
                // 357.02 px.
                newViewport.Height = (TotalTime / TimeScale) / 2;
            }

            if (viewport != newViewport)
            {
                viewport = newViewport;
                invalidateScrollInfo = true;
            }

            // The extent height is one full day regardless of the viewport, while its width
            // matches the viewport.
            Size desiredExtent = new Size(newViewport.Width, TotalTime / TimeScale);

            if (extent != desiredExtent)
            {
                extent = desiredExtent;
                invalidateScrollInfo = true;
            }

            if (invalidateScrollInfo)
            {
                InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Queues the ScrollViewer refresh on the dispatcher at Input priority instead of calling
        /// it directly, so the owner reads extent, viewport and offset after the current layout or
        /// scroll call has finished. Without a scroll owner nothing is queued.
        /// </summary>
        private void InvalidateScrollInfo()
        {
            if (IsScrolling)
            {
                this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(
                    delegate
                    {
                        scrollOwner.InvalidateScrollInfo();
                    }), DispatcherPriority.Input, null);
            }
        }

        #region IScrollInfo Members
        /// <summary>
        /// Horizontal scrolling is off: the getter returns false and the setter drops the value.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return false;
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Set by the owning ScrollViewer; the value is stored, but the scrolling methods here do
        /// not read it.
        /// </summary>
        public bool CanVerticallyScroll
        {
            get
            {
                return canVScroll;
            }
            set
            {
                canVScroll = value;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return this.extent.Height;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return this.extent.Width;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                // Because UpdateViewportAndExtent makes the extent width equal to the viewport
                // width and X stays 0, this evaluates to 0.
                double currentXOffset = this.scrollOffsetPercent.X - (this.extent.Width - this.viewport.Width);
                return currentXOffset;
            }
        }

        /// <summary>
        /// Moves 10 px per line; SetVerticalOffset clamps the result to the scroll range.
        /// </summary>
        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + lineScrollAmountInPixels);
        }

        public void LineLeft()
        {
            // do nothing
        }

        public void LineRight()
        {
            // do nothing
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - lineScrollAmountInPixels);
        }

        /// <summary>
        /// Brings a descendant's rectangle into view by aligning its top with the viewport top when
        /// it is not fully visible, then returns the rectangle placed at the origin with its
        /// original size.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Converts into this panel's coordinates, where arranged children are already shifted
            // by the current offset, so the top is relative to the viewport.
            rectangle = visual.TransformToAncestor(this).TransformBounds(rectangle);
            Rect viewRect = new Rect(0, 0, viewport.Width, viewport.Height);

            double yOffset = viewRect.Top - rectangle.Top;
            if (!viewRect.Contains(rectangle))
            {
                // The new offset is the old offset plus the rectangle's top. Example: offset 100
                // and a top of 250 in a 200 px viewport give an offset of 350.
                SetVerticalOffset(VerticalOffset - yOffset);
            }

            rectangle = new Rect(0, 0, rectangle.Width, rectangle.Height);

            return rectangle;
        }

        private const double lineScrollAmountInPixels = 10;

        /// <summary>
        /// Same step as LineDown; the extra InvalidateScrollInfo queues one more owner refresh on
        /// top of the one SetVerticalOffset queues while scrolling.
        /// </summary>
        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + lineScrollAmountInPixels);
            InvalidateScrollInfo();
        }

        public void MouseWheelLeft()
        {
            // do nothing
        }

        public void MouseWheelRight()
        {
            // do nothing
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - lineScrollAmountInPixels);
            InvalidateScrollInfo();
        }

        /// <summary>
        /// Moves by one full viewport height, clamped to the scroll range.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + viewport.Height);
        }

        public void PageLeft()
        {
            // do nothing
        }

        public void PageRight()
        {
            // do nothing
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - viewport.Height);
        }

        public ScrollViewer ScrollOwner
        {
            get
            {
                return scrollOwner;
            }
            set
            {
                // Check for null to avoid overwriting set value with null when called through Measure.
                if (value != null)
                {
                    scrollOwner = value;
                    // Queues a refresh right away so the new owner picks up the current extent and
                    // offset.
                    InvalidateScrollInfo();
                }
            }
        }

        public void SetHorizontalOffset(double offset)
        {
            // do nothing
        }

        public void SetVerticalOffset(double offset)
        {
            // Scroll range in pixels. Example: an extent of 714.05 and a viewport of 200 give
            // 514.05; an offset of 600 is clamped to 514.05 and stored as fraction 1.
            double maxYOffset = extent.Height - viewport.Height;

            if (offset < 0 || maxYOffset <= 0)
            {
                offset = 0;
            }
            else if (offset > maxYOffset)
            {
                offset = maxYOffset;
            }
            // Stores the offset as a fraction of the scroll range, not in pixels, so the same
            // relative position survives a change of TimeScale or viewport size. When maxYOffset
            // is zero or less, offset has already been forced to 0, so the fraction is stored as 0.
            scrollOffsetPercent.Y = (maxYOffset > 0) ? (offset / maxYOffset) : 0;

            // Without a scroll owner the fraction is stored but no redraw is requested.
            // InvalidateVisual also forces a new layout pass, so ArrangeOverride repositions the
            // children with the new offset before OnRender redraws the labels.
            if (IsScrolling)
            {
                InvalidateScrollInfo();
                this.InvalidateVisual();
            }
        }


        private bool IsScrolling
        {
            get
            {
                return scrollOwner != null;
            }
        }

         public double VerticalOffset
        {
            get
            {
                // The pixel offset is rebuilt from the fraction on each read, so it rescales when
                // the extent or viewport changes. Example: fraction 0.5 with an extent of 714.05
                // and a viewport of 200 gives about 257.02; if the viewport is taller than the
                // extent, the range is floored at 0 and the offset is 0.
                double maxYOffset = extent.Height - viewport.Height;

                if (maxYOffset < 0)
                {
                    maxYOffset = 0;
                }

                double currentYOffset = scrollOffsetPercent.Y * maxYOffset;

                return currentYOffset;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return viewport.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return viewport.Width;
            }
        }
        #endregion

        #region RenderingHandlers
        /// <summary>
        /// The parameter shadows the viewport field; the field is updated by
        /// UpdateViewportAndExtent and returned as the desired size. Children that are not
        /// ContentControls holding an IEventItem are not measured.
        /// </summary>
        protected override Size MeasureOverride(Size viewport)
        {
            foreach (UIElement child in this.InternalChildren)
            {
                System.Windows.Controls.ContentControl item = child as ContentControl;
                if (item != null)
                {
                    IEventItem gridItem = item.Content as IEventItem;

                    if (gridItem != null)
                    {
                        // Height is the duration in pixels; a 90-minute item at 121 s/px is 5400 /
                        // 121, about 44.63 px.
                        double height = gridItem.Duration.TotalSeconds / TimeScale;
                        double width = viewport.Width - PaddingForTimeText;
                        // A non-positive width leaves the item free to choose its own width.
                        width = (width > 0) ? width : double.PositiveInfinity;
                        item.Measure(new Size(width, height));
                        // Compared with the extent width from the previous pass; a wider item
                        // widens the size passed on, and with it the extent width.
                        if (item.DesiredSize.Width > extent.Width)
                        {
                            viewport.Width = item.DesiredSize.Width;
                        }
                    }
                }
            }

            UpdateViewportAndExtent(viewport);

            return this.viewport;
        }

        protected override Size ArrangeOverride(Size finalViewport)
        {
            // Sizes are updated first so that VerticalOffset below uses the final extent and
            // viewport.
            this.UpdateViewportAndExtent(finalViewport);

            foreach (UIElement child in this.InternalChildren)
            {
                System.Windows.Controls.ContentControl item = child as ContentControl;
                if (item != null)
                {
                    IEventItem gridItem = item.Content as IEventItem;

                    if (gridItem != null)
                    {
                        double x = TimeTextMaxWidth + PaddingForTimeText;
                        // Children scroll by being arranged at their start time minus the offset.
                        // Example: 06:00 is 21600 s, about 178.51 px at 121 s/px; with an offset
                        // of 100 the item is placed at about 78.51.
                        double y = gridItem.Start.TotalSeconds / TimeScale - this.VerticalOffset;
                        double height = gridItem.Duration.TotalSeconds / TimeScale;
                        // Items fill the width to the right of the label column and padding; a
                        // panel too narrow for that clamps the width to 0.
                        double width = finalViewport.Width - TimeTextMaxWidth - PaddingForTimeText;

                        if (width < 0)
                        {
                            width = 0;
                        }
                        item.Arrange(new Rect(x, y, width, height));
                    }
                }
            }

            return finalViewport;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Drawn in this order on the panel's own layer, which WPF renders beneath the child
            // items.
            this.DrawTimeIntervals(dc);

            this.DrawWrapAroundEventItem(dc);

            // Does not draw directly; it only invalidates the adorner, which paints in the adorner
            // layer above the panel.
            this.DrawCurrentFrameTimeCode();
        }


        protected override void  OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Matches the property by name. When no adorner layer is found above the panel, the
            // add or remove does nothing, and the add is attempted only here, on a change to true.
            if (e.Property.Name == IsReceivingFramesProperty.Name)
            {
                bool newReceivingFrames = (bool)e.NewValue;
                if (newReceivingFrames)
                {
                    AddAdornerToAdornerLayer();
                }
                else
                {
                    RemoveAdornerFromAdornerLayer();
                }
            }

        }


        /// <summary>
        /// Draws the wrapped-around event item.  This is an event item that runs past midnight.
        /// </summary>
        private void DrawWrapAroundEventItem(DrawingContext dc)
        {
            // Only the first child found that runs past midnight is painted.
            ContentControl wrappedContentControl = FindWrapAroundEventItem();

            if (wrappedContentControl != null)
            {
                IEventItem wrappedItem = wrappedContentControl.Content as IEventItem;
                // A VisualBrush paints the live ContentControl, so the copy follows the item's
                // current appearance.
                VisualBrush drawingBrush = new VisualBrush(wrappedContentControl);
                
                TimeSpan durationUntilMidnight = TimeSpan.FromHours(24).Subtract(wrappedItem.Start);

                double x = this.TimeTextMaxWidth + this.PaddingForTimeText;
                // The copy starts above the top of the timeline so that only the part past
                // midnight lands below 0. Example: a start of 23:00 with a 2-hour duration at 121
                // s/px gives a y of about -29.75 minus the offset and a height of about 59.50, so
                // the first hour after midnight shows at the top.
                double y = 0 - durationUntilMidnight.TotalSeconds / this.TimeScale - this.VerticalOffset;
                // Uses the item's arranged width less its left and right borders.
                double width = wrappedContentControl.ActualWidth - wrappedContentControl.BorderThickness.Left - wrappedContentControl.BorderThickness.Right;
                double height = wrappedItem.Duration.TotalSeconds / this.TimeScale;

                Rect drawingRect = new Rect(x, y, width, height);

                dc.DrawRectangle(drawingBrush, null, drawingRect);
            }
            
        }

        /// <summary>
        /// Finds the first child item that runs past midnight.
        /// </summary>
        private ContentControl FindWrapAroundEventItem()
        {
            ContentControl wrappedContentControl = null;
            // The foreach casts each child to ContentControl, so a child of any other type throws
            // InvalidCastException here.
            foreach (ContentControl child in this.InternalChildren)
            {
                IEventItem eventItem = child.Content as IEventItem;
                if (eventItem != null)
                {
                    // The comparison is strictly greater, so an item ending exactly at midnight
                    // does not wrap.
                    if (eventItem.Start.Add(eventItem.Duration) > TimeSpan.FromHours(24))
                    {
                        wrappedContentControl = child;
                        break;
                    }
                }
            }
            return wrappedContentControl;
        }

        /// <summary>
        /// Handles the drawing of the time intervals
        /// </summary>
        private void DrawTimeIntervals(DrawingContext dc)
        {
            // The initial index values are overwritten by the out call.
            int numPartitions = (int)(TotalTime / (int)this.ActualTimeInterval);
            int firstInterval = 1;
            int lastInterval = numPartitions;
            DetermineVisibleIntervalIndexRange(out firstInterval, out lastInterval);

            double partitionHeight = extent.Height / numPartitions;
            for (int i = firstInterval; i <= lastInterval; i++)
            {
                // partitionHeight times TimeScale is the interval length in seconds, so
                // partitionTime is i intervals after midnight. Example: a 3600-second interval
                // with i = 3 gives 10800 s, labelled as 3:00 in the current culture's short time
                // pattern.
                double partitionTime = i * partitionHeight * TimeScale;
                DateTime partitionDateTime = DateTime.Today;
                partitionDateTime = partitionDateTime.AddSeconds(partitionTime);
                string partitionString = partitionDateTime.ToShortTimeString();
                double y = i * partitionHeight - VerticalOffset;

                FormattedText text = new FormattedText(partitionString, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, this.typeface, fontSizeEm, Brushes.White);
                text.MaxLineCount = 1;
                text.MaxTextWidth = TimeTextMaxWidth;
                text.TextAlignment = TextAlignment.Right;
                // The label is right-aligned within the label column and vertically centered on
                // its grid line.
                double textY = y - text.Height / 2;
                dc.DrawText(text, new Point(0, textY));

                // The gray line runs from the edge of the label column to the panel's right edge.
                dc.DrawLine(new Pen(Brushes.Gray, 0.5), new Point(text.MaxTextWidth, y), new Point(this.ActualWidth, y));
            }
        }

        /// <summary>
        /// This determines the indicies of the first and last partition to display.
        /// </summary>
        private void DetermineVisibleIntervalIndexRange(out int firstInterval, out int lastInterval)
        {
            int numPartitions = (int)(TotalTime / (int)this.ActualTimeInterval);
            double partitionHeight = extent.Height / numPartitions;

            // Indices start at 1, so the midnight line at index 0 is not drawn. Example: an offset
            // of 100 and partitions of 29.75 px give floor(3.36) + 1 = 4, the first line below the
            // viewport top, at 119 px.
            firstInterval = (int)Math.Floor(VerticalOffset / partitionHeight) + 1;
            int numPartitionsOnOneViewport = (int)Math.Floor(ViewportHeight / partitionHeight);
            lastInterval = firstInterval + numPartitionsOnOneViewport - 1;
        }

        /// <summary>
        /// Renders the current's frame timecode, if we're receiving frames.
        /// </summary>
        private void DrawCurrentFrameTimeCode()
        {
            if (IsReceivingFrames)
            {
                // Redraws the adorner only during the first 100 ms of each second of frame time,
                // for example at 10:15:30.050 but not at 10:15:30.400; Math.Abs covers the
                // negative components of a negative TimeSpan.
                if (Math.Abs(this.CurrentFrameTime.Milliseconds) < 100)
                {
                    frameTimeCodeAdorner.InvalidateVisual();
                }
            }
        }
 
        /// <summary>
        /// GetAdornerLayer returns null when no AdornerLayer is found above this panel, and then
        /// nothing is removed or added here.
        /// </summary>
        private void RemoveAdornerFromAdornerLayer()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(frameTimeCodeAdorner);
            }
        }

        private void AddAdornerToAdornerLayer()
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerLayer != null)
            {
                adornerLayer.Add(frameTimeCodeAdorner);
            }
        }

        /// <summary>
        /// This class handles the drawing of the current frame time line and the time bubble.
        /// </summary>
        private class FrameTimeAdorner : Adorner
        {
            /// <summary>
            /// The nested class reads the panel's private extent and sizing members directly
            /// through this reference.
            /// </summary>
            private EventPanel adornedPanel;
            private static readonly Pen strokePen;
            private static readonly Pen strokeBubblePen;

            static FrameTimeAdorner()
            {
                // Both pens are shared by all adorner instances; strokePen's thickness is changed
                // on every line draw, while strokeBubblePen keeps its 3 px.
                strokePen = new Pen(Brushes.Orange, MinStrokeThickness);
                strokeBubblePen = new Pen(Brushes.Orange, MinStrokeThickness);
            }

            public FrameTimeAdorner(EventPanel adornedPanel)
                : base(adornedPanel)
            {
                this.adornedPanel = adornedPanel;
            }

            private static double MinStrokeThickness
            {
                get { return 3.0; }
            }

            protected override void OnRender(DrawingContext dc)
            {
                // Nothing is drawn when the frame time and the last write time both lie outside
                // the visible partitions on the same side.
                bool isWithinViewport = IsWithinViewport();

                if (isWithinViewport)
                {
                    DrawLine(dc);
                    DrawTimeTextAndBubble(dc);
                }
            }

            private bool IsWithinViewport()
            {
                bool isWithinViewport = true;
                int numPartitions = (int)(adornedPanel.TotalTime / (int)adornedPanel.ActualTimeInterval);
                double partitionHeight = adornedPanel.extent.Height / numPartitions;

                // The same visible index range that DetermineVisibleIntervalIndexRange computes
                // for the panel.
                int firstInterval = (int)Math.Floor(adornedPanel.VerticalOffset / partitionHeight) + 1;
                int numPartitionsOnOneViewport = (int)Math.Floor(adornedPanel.ViewportHeight / partitionHeight);
                int lastInterval = firstInterval + numPartitionsOnOneViewport - 1;

                int currentIndex;
                int lastWriteIndex;

                // Index of the partition containing each time, in the same 1-based numbering.
                // Example: 05:30 is 19800 s; with a 3600-second interval that gives 5 + 1 = 6.
                currentIndex = (int)(adornedPanel.CurrentFrameTime.TotalSeconds / (int)adornedPanel.ActualTimeInterval) + 1;
                lastWriteIndex = (int)(adornedPanel.LastFrameWriteTime.TotalSeconds / (int)adornedPanel.ActualTimeInterval) + 1;

                // The line is hidden only if both indices lie before the first visible line or
                // both lie after the last; if the two times straddle the viewport, the line is
                // still drawn.
                if (((currentIndex < firstInterval) && (lastWriteIndex < firstInterval)) || ((currentIndex > lastInterval) && (lastWriteIndex > lastInterval)))
                {
                    isWithinViewport = false;
                }

                return isWithinViewport;
            }

            private void DrawLine(DrawingContext dc)
            {
                TimeSpan currentFrameTime = adornedPanel.CurrentFrameTime;
                Rect renderRect = new Rect(adornedPanel.RenderSize);

                double currentTimeInPixels = currentFrameTime.TotalSeconds / adornedPanel.TimeScale - adornedPanel.VerticalOffset;

                Point startPoint = new Point(adornedPanel.TimeTextMaxWidth, currentTimeInPixels);
                Point endPoint = new Point(renderRect.Width, currentTimeInPixels);

                TimeSpan durationSinceLastWrite = adornedPanel.CurrentFrameTime.Subtract(adornedPanel.LastFrameWriteTime);
                // Thickness is the gap between frame time and last write, in pixels. Example: a
                // 600 s gap at 121 s/px is about 4.96 px; any gap under 363 s falls back to 3 px.
                double strokeThickness = Math.Abs(durationSinceLastWrite.TotalSeconds / adornedPanel.TimeScale);

                // be sure we've always got some sort of line visible
                if (strokeThickness < MinStrokeThickness)
                {
                    strokeThickness = MinStrokeThickness;
                }
                strokePen.Thickness = strokeThickness;

                // Shifts the stroke up by half the extra thickness, so the lower edge stays 1.5 px
                // below the current time and the band grows toward earlier times.
                startPoint.Y -= (strokeThickness - MinStrokeThickness) / 2;
                endPoint.Y -= (strokeThickness - MinStrokeThickness) / 2;

                dc.DrawLine(strokePen, startPoint, endPoint);
            }

            private void DrawTimeTextAndBubble(DrawingContext dc)
            {
                TimeSpan currentFrameTime = adornedPanel.CurrentFrameTime;
                // Where midnight currently sits in viewport coordinates.
                double currentYOffset = 0 - adornedPanel.VerticalOffset;
                double currentTimeInPixels = (currentFrameTime.TotalSeconds / adornedPanel.TimeScale) + currentYOffset;

                Rect renderRect = new Rect(adornedPanel.RenderSize);

                Rect renderTextBubbleRect = new Rect(new Size(adornedPanel.TimeTextMaxWidth, adornedPanel.TimeTextHeight));
                renderTextBubbleRect.X = 0;
                // Centers the bubble on the current-time line; the checks below keep it from
                // rising above the midnight position or running past ExtentHeight.
                renderTextBubbleRect.Y = currentTimeInPixels - adornedPanel.TimeTextHeight / 2;

                // clamp if the timecode is off the top
                if (renderTextBubbleRect.Y < currentYOffset)
                {
                    renderTextBubbleRect.Y = currentYOffset;
                }
                else // if off the bottom
                if (renderTextBubbleRect.Bottom > adornedPanel.ExtentHeight)
                {
                    renderTextBubbleRect.Y = adornedPanel.ExtentHeight - renderTextBubbleRect.Height;
                }

                dc.DrawRoundedRectangle(Brushes.White, strokeBubblePen, renderTextBubbleRect, 3, 3);

                // Formats the frame time on a 12-hour clock with no AM/PM designator, so 13:05:09
                // becomes 01:05:09; a negative frame time would make the DateTime constructor
                // throw.
                string currentTimeString = new DateTime(currentFrameTime.Ticks).ToString("hh:mm:ss");
                // The text uses the orange line brush and the dispatcher thread's culture, and is
                // centered within the bubble's width.
                FormattedText formattedTimeText = new FormattedText(currentTimeString, this.Dispatcher.Thread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), fontSizeEm, strokePen.Brush);
                formattedTimeText.MaxLineCount = 1;
                formattedTimeText.MaxTextWidth = adornedPanel.TimeTextMaxWidth;
                formattedTimeText.TextAlignment = TextAlignment.Center;

                dc.DrawText(formattedTimeText, renderTextBubbleRect.TopLeft);
            }
        }
        #endregion
    }
}
