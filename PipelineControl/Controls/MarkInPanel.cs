/*
 * Lays out a vertical list of mark-in items beside a time ruler and draws the decorations that tie
 * each item to its place in the document's time range. The panel hands measure, arrange and render
 * to a private layout strategy object, and that object owns the scroll state used for IScrollInfo.
 * Each pass follows the same order: Measure records the viewport and extent in the scroller,
 * Arrange places the children using the scroll offsets, and OnRender draws film strips, connectors
 * and time labels from those same offsets. Time codes become pixel positions by taking their share
 * of the span between the owning list box's DocumentMarkIn and DocumentMarkOut. The dependency
 * properties at the bottom supply fonts, brushes, widths and the live tape-time state that the
 * strategies read on every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A Panel that also acts as its own IScrollInfo, so a ScrollViewer reads extent and offsets
    /// from it rather than from a plain scrolled child. All layout, drawing and scroll logic sits
    /// in the layoutStrategy field; the panel itself only forwards calls and holds dependency
    /// properties.
    /// </summary>
    public class MarkInPanel : Panel, IScrollInfo
    {
        #region Abstract MarkInPanelLayout base class
        /// <summary>
        /// Abstract base class for the MarkInPanel layoutStrategy, using the Strategy
        /// pattern (GOF).  The Panel itself is the Context.
        /// </summary>
        private abstract class MarkInPanelLayout : LayoutStrategy<MarkInPanel>
        {
            /// <summary>
            /// Created once per strategy in the constructor, so each strategy instance carries its
            /// own viewport, extent and offsets; the IScrollInfo members on the panel all go
            /// through this object.
            /// </summary>
            private ScrollInfo scroller;

            public MarkInPanelLayout(MarkInPanel panel) : base(panel)
            {
                scroller = new ScrollInfo(panel);
            }

            public ScrollInfo Scroller
            {
                get { return scroller; }
            }

            #region Layout-Related Stuff

            /// <summary>
            /// Measures the format string itself rather than any real time value, so the row height
            /// depends only on the font family, size and brush and not on which time is shown. A
            /// new FormattedText is built on every read, and many drawing methods read this
            /// property several times per item.
            /// </summary>
            internal double TimeTextHeight
            {
                get
                {
                    FormattedText formattedTime = new FormattedText(TimeCode.ShortTimeCodeFormat, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Panel.FontFamily, Panel.FontSize, Panel.FontBrush);
                    return formattedTime.Height;
                }
            }

            /// <summary>
            /// Takes the measured width of the format string, trailing whitespace included, and
            /// adds 25 percent head room. For example, a format that measures 80 pixels gives a
            /// column 100 pixels wide, and every time label, bubble and padding strip uses that
            /// width.
            /// </summary>
            internal double TimeTextMaxWidth
            {
                get
                {
                    FormattedText formattedTime = new FormattedText(TimeCode.ShortTimeCodeFormat, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Panel.FontFamily, Panel.FontSize, Panel.FontBrush);

                    double maxWidth = formattedTime.WidthIncludingTrailingWhitespace * 1.25;
                    return maxWidth;
                }
            }

            /// <summary>
            /// Total horizontal space reserved left of the items in the text-on-left layout: two
            /// film strips plus two time columns. With the 23-pixel strip and a 100-pixel column
            /// this is 2*23 + 2*100 = 246 pixels. The first time column holds the labels and the
            /// second is the gap the connectors cross.
            /// </summary>
            protected double TimeTextAndGutterWidth
            {
                get { return 2 * FilmStripWidth + 2 * TimeTextMaxWidth; }
            }

            /// <summary>
            /// Fixed gap, in pixels, that the text-on-right layout leaves between the time label
            /// column and the right edge of the extent.
            /// </summary>
            protected double TimeTextPadding
            {
                get { return 45; }
            }

            /// <summary>
            /// Fixed width of one film strip in pixels; the film strip tile brush also uses it for
            /// the tile width and twice it for the tile height.
            /// </summary>
            internal double FilmStripWidth
            {
                get { return 23.0; }
            }

            /// <summary>
            /// Reads DocumentMarkIn from the ItemsControl whose items host is this panel, provided
            /// that control is a MarkInListBox. If the panel is not an items host, the owner is
            /// another type, or the value is null, a new 29.97 non-drop-frame TimeCode is returned
            /// instead.
            /// </summary>
            protected TimeCode TimeRangeStart
            {
                get
                {
                    TimeCode timeRangeStart = null;
                    MarkInListBox owner = ItemsControl.GetItemsOwner(Panel) as MarkInListBox;
                    if (owner != null)
                    {
                        timeRangeStart = owner.DocumentMarkIn;
                    }
                    if (timeRangeStart == null)
                    {
                        timeRangeStart = new TimeCode(29.97, false);
                    }
                    return timeRangeStart;
                }
            }

            /// <summary>
            /// Same lookup as TimeRangeStart but reads DocumentMarkOut, with the same new 29.97
            /// non-drop-frame TimeCode as the fallback. Start and end together set the time span
            /// that every pixel conversion divides by.
            /// </summary>
            protected TimeCode TimeRangeEnd
            {
                get
                {
                    TimeCode timeRangeEnd = null;
                    MarkInListBox owner = ItemsControl.GetItemsOwner(Panel) as MarkInListBox;
                    if (owner != null)
                    {
                        timeRangeEnd = owner.DocumentMarkOut;
                    }
                    if (timeRangeEnd == null)
                    {
                        timeRangeEnd = new TimeCode(29.97, false);
                    }
                    return timeRangeEnd;
                }
            }

            #endregion Layout-Related Stuff

            #region Rendering-Related Stuff

            /// <summary>
            /// The default draws nothing, so a strategy that does not override it leaves only the
            /// children visible.
            /// </summary>
            public virtual void DrawDecorations(DrawingContext dc) { }

            #endregion Rendering-Related Stuff
        }
        #endregion Abstract MarkInPanelLayout base class

        #region TextOnRightLayout class
        /// <summary>
        /// MarkInPanelLayout subclass that places the Time Values to the right of their
        /// corresponding filmstrips, using a basic panel layout.
        /// </summary>
        private class TextOnRightLayout : MarkInPanelLayout
        {
            public TextOnRightLayout(MarkInPanel panel) : base(panel) {}

            #region Arrange and Measure

            /// <summary>
            /// Gives each item a width limit of MinChildWidth and unlimited height. The desired
            /// width is the widest child plus the label padding and label column, and the desired
            /// height is the sum of the child heights. Children whose content is not an IMarkInItem
            /// are neither measured nor counted.
            /// </summary>
            public override System.Windows.Size Measure(Size viewport)
            {
                Size desiredSize = new Size();

                // Measure my Children with infinite height so I can scroll.
                foreach (ContentControl child in Panel.InternalChildren)
                {
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            // We want to allow the width to be unconstrained if not specified.
                            child.Measure(new Size(Panel.MinChildWidth, Double.PositiveInfinity));
                            Size childSize = child.DesiredSize;
                            if (childSize.Width + TimeTextPadding + TimeTextMaxWidth > desiredSize.Width)
                            {
                                desiredSize.Width = childSize.Width + TimeTextPadding + TimeTextMaxWidth;
                            }

                            desiredSize.Height += childSize.Height;
                        }
                    }
                }

                // The viewport is stored before the extent on purpose, because UpdateExtent reads
                // the viewport height through GetTimeIntervals to work out the extent's minimum
                // height.
                UpdateViewport(viewport);
                UpdateExtent(desiredSize);

                // Returns the stored viewport size rather than the desired size, so the panel
                // claims the whole area the ScrollViewer offers. Any infinite dimension has
                // already been replaced in UpdateViewport.
                Size returnSize = new Size(Scroller.ViewportWidth, Scroller.ViewportHeight);
                return returnSize;
            }

            /// <summary>
            /// Stacks the items from the top, shifted up and left by the scroll offsets. The extent
            /// is widened to the viewport width first so that the labels, which are placed relative
            /// to ExtentWidth, stay against the right edge when the viewport is wider than the
            /// content.
            /// </summary>
            public override System.Windows.Size Arrange(Size finalViewport)
            {
                UpdateViewport(finalViewport);
                if (Scroller.ViewportWidth > Scroller.ExtentWidth)
                {
                    UpdateExtent(new Size(Scroller.ViewportWidth, Scroller.ExtentHeight));
                }

                // Arrange the ItemsControl's Children in a vertical StackPanel.
                Point topLeft = new Point(0 - Panel.HorizontalOffset, 0 - Panel.VerticalOffset);
                foreach (ContentControl child in Panel.InternalChildren)
                {
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            // Every item gets exactly MinChildWidth and its own desired height,
                            // and the next item starts at the bottom of the height it actually
                            // rendered at.
                            Rect childArrange = new Rect(topLeft, new Size(Panel.MinChildWidth, child.DesiredSize.Height));
                            child.Arrange(childArrange);
                            topLeft.Offset(0, child.RenderSize.Height);
                        }
                    }
                }


                return finalViewport;
            }

            #endregion Arrange and Measure

            #region Rendering
            /// <summary>
            /// Labels are drawn before connectors, so where the two overlap the connector polygons
            /// are painted over the text.
            /// </summary>
            public override void DrawDecorations(DrawingContext dc)
            {
                DrawTimeIntervals(dc);
                DrawConnectors(dc);
            }
            #endregion Rendering

            #region Layout Implementation Details

            /// <summary>
            /// An infinite viewport side is replaced by one label column width or one label height,
            /// so the scroller never stores infinity. The value passed to Scroller.UpdateViewport
            /// is always the incoming size after that replacement.
            /// </summary>
            private void UpdateViewport(Size newViewport)
            {
                Size oldViewport = new Size(Scroller.ViewportWidth, Scroller.ViewportHeight);
                if (Double.IsInfinity(newViewport.Width))
                {
                    newViewport.Width = TimeTextMaxWidth;
                }
                if (Double.IsInfinity(newViewport.Height))
                {
                    newViewport.Height = TimeTextHeight;
                }
                if (oldViewport != newViewport)
                {
                    oldViewport = newViewport;
                }
                Scroller.UpdateViewport(oldViewport);
            }

            /// <summary>
            /// Uses the measured size, but raises the height to at least one label row per time
            /// interval. For example, 12 intervals at 16 pixels each force an extent height of at
            /// least 192 even if the items are shorter than that.
            /// </summary>
            private void UpdateExtent(Size newExtent)
            {
                Size oldExtent = new Size(Scroller.ExtentWidth, Scroller.ExtentHeight);
                if (oldExtent != newExtent)
                {
                    oldExtent = newExtent;
                }
                List<TimeCode> timeIntervals = GetTimeIntervals();
                double extentMinHeight = timeIntervals.Count * TimeTextHeight;
                if (extentMinHeight > oldExtent.Height)
                {
                    oldExtent.Height = extentMinHeight;
                }
                Scroller.UpdateExtent(oldExtent);
            }

            #endregion Layout Implementation Details

            #region Drawing Implementation Details

            /// <summary>
            /// Draw the Color bars at specified times based on the viewport, extent, and
            /// range of TimeSpans displayed in the control.
            /// </summary>
            /// <param name="dc">Drawing context</param>
            private void DrawTimeIntervals(DrawingContext dc)
            {
                // Writes one label per interval from GetTimeIntervals, one row apart from the top.
                // Each label is clipped to a single line of TimeTextHeight and right-aligned
                // within the TimeTextMaxWidth box. The timeRange value computed here is not used
                // for placement.
                TimeCode timeRangeStart = TimeRangeStart;
                TimeCode timeRangeEnd = TimeRangeEnd;
                TimeCode timeRange = timeRangeEnd - timeRangeStart;
                List<TimeCode> timeIntervals = GetTimeIntervals();

                for (int i = 0; i < timeIntervals.Count; i++)
                {
                    TimeCode interval = timeIntervals[i];
                    FormattedText formattedTime = new FormattedText(interval.ToString(TimeCode.ShortTimeCodeFormat), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Panel.FontFamily, Panel.FontSize, Panel.FontBrush);
                    formattedTime.MaxTextHeight = TimeTextHeight;
                    formattedTime.MaxLineCount = 1;
                    formattedTime.MaxTextWidth = TimeTextMaxWidth;
                    formattedTime.TextAlignment = TextAlignment.Right;

                    // Puts the box's right edge TimeTextPadding pixels inside the extent's right
                    // edge. With an extent width of 600, padding 45, a 100-pixel column and no
                    // horizontal scroll, the box spans x 455 to 555.
                    double left = Scroller.ExtentWidth - TimeTextPadding - formattedTime.MaxTextWidth - Scroller.HorizontalOffset;
                    // The row position uses the interval index only and does not subtract the
                    // vertical scroll offset.
                    double top = i * TimeTextHeight;
                    Point topLeft = new Point(left, top);
                    dc.DrawText(formattedTime, topLeft);
                    topLeft.Offset(0, TimeTextHeight);
                }
            }

            /// <summary>
            /// Draw the filled trapezoids starting with the MarkIn and MarkOut (in document
            /// time) of an item to the edge of the time filmstrips.
            /// </summary>
            /// <param name="dc">Drawing context</param>
            private void DrawConnectors(DrawingContext dc)
            {
                // For each item, fills a closed four-point shape from the item's top-right corner
                // to the mark-in point on the ruler, then to the mark-out point and back to the
                // item's bottom-right corner. This links each item to its span on the time scale.
                foreach (ContentControl child in Panel.InternalChildren)
                {
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            Point childTopLeft = child.TranslatePoint(new Point(), Panel);
                            Point childTopRight = new Point(childTopLeft.X + child.ActualWidth, childTopLeft.Y);
                            Point childBottomRight = new Point(childTopLeft.X + child.ActualWidth, childTopLeft.Y + child.ActualHeight);

                            TimeCode markInTimeCode = timeSpan.MarkIn;
                            TimeCode markOutTimeCode = timeSpan.MarkOut;
                            Point markInPixelCoord = DateTimeToPixelCoord(markInTimeCode);
                            Point markOutPixelCoord = DateTimeToPixelCoord(markOutTimeCode);

                            StreamGeometry streamGeometry = new StreamGeometry();
                            using (StreamGeometryContext sgc = streamGeometry.Open())
                            {
                                // The corners come from TranslatePoint into panel coordinates, so
                                // they already include the scroll offsets that Arrange applied to
                                // the item.
                                sgc.BeginFigure(childTopRight, true, true);
                                sgc.LineTo(markInPixelCoord, true, true);
                                sgc.LineTo(markOutPixelCoord, true, true);
                                sgc.LineTo(childBottomRight, true, true);
                            }
                            MarkInListBoxItem markinListItem = child as MarkInListBoxItem;
                            // The fill depends on the item's IsSelected state, which is read
                            // through a cast to MarkInListBoxItem, and the outline is a new
                            // 1-pixel pen in ConnectorStroke.
                            dc.DrawGeometry(markinListItem.IsSelected ? Panel.ConnectorSelectedFill : Panel.ConnectorFill, new Pen(Panel.ConnectorStroke, 1), streamGeometry);
                        }
                    }
                }
            }

            /// <summary>
            /// Convert a time code value to the correct pixel coordinate in this
            /// control.
            /// </summary>
            /// <param name="time">Document time to convert</param>
            /// <returns>Pixel coordinate</returns>
            private Point DateTimeToPixelCoord(TimeCode time)
            {


                // Maps a time linearly between the first and last generated interval rather than
                // the document range. The x value is always the left edge of the label column, and
                // the y value is the time's fraction of that span multiplied by the total label
                // height.
                List<TimeCode> timeIntervals = GetTimeIntervals();
                TimeCode minRange = timeIntervals.Min();
                TimeCode maxRange = timeIntervals.Max();

                // Time Range: total amount of time that we will display in ColorBars
                TimeCode range = maxRange - minRange;

                // X Coordinate: total length of displayable ColorBars
                double width = Scroller.ExtentWidth - TimeTextPadding - TimeTextMaxWidth - Scroller.HorizontalOffset;

                // Y Coordinate: total amount of time displayable in viewport
                double height = timeIntervals.Count * TimeTextHeight;

                // where in the "range" my timespan time is (NOT pixel coords)

                TimeCode timecode = time - minRange;
                // The fraction uses TimeSpan ticks. For intervals 0 to 1100 frames and a time at
                // frame 550, the fraction is 0.5, and with 12 rows of 16 pixels the point lands at
                // y = 0.5 * 192 = 96.
                double percentage = (double)timecode.ToTimeSpan().Ticks / (double)range.ToTimeSpan().Ticks;
                return new Point(width, percentage * height);
            }

            /// <summary>
            /// Builds the evenly spaced label times for the text-on-right layout, sized to the
            /// number of label rows that fit in the current viewport height.
            /// </summary>
            private List<TimeCode> GetTimeIntervals()
            {
                // Whole rows that fit in the viewport, with a minimum of 1. A 200-pixel viewport
                // with 16-pixel labels gives floor(12.5) = 12.
                int number = (int)Math.Floor(Scroller.ViewportHeight / TimeTextHeight);
                if (number <= 0)
                {
                    number = 1;
                }
                TimeCode minRange = TimeRangeStart;
                TimeCode maxRange = TimeRangeEnd;
                TimeCode range = maxRange - minRange;

                // see how many time labels i can fit in the viewport
                int numberFrames = range.TotalFrames / (number - 2);
                // A separate running counter is used, and each interval is added as a new TimeCode
                // copied from it, so later increments do not change times already in the list.
                // Every interval keeps the start's frame rate and drop-frame flag.
                TimeCode incrementer = new TimeCode(minRange.FrameRate, minRange.DropFrame);
                incrementer.TotalFrames = minRange.TotalFrames;
                List<TimeCode> timeIntervals = new List<TimeCode>();

                // Produces number entries numberFrames apart, starting at the range start. With 12
                // rows and a 1000-frame range, the step is 1000 / 10 = 100 frames, giving start,
                // start+100, up to start+1100. If the step is not positive, the list is empty.
                for (int i = 0; i < number && numberFrames > 0; i++)
                {
                    TimeCode timeInterval = new TimeCode(minRange.FrameRate, minRange.DropFrame);
                    timeInterval.TotalFrames = incrementer.TotalFrames;
                    timeIntervals.Add(timeInterval);
                    incrementer.TotalFrames += numberFrames;
                }

                return timeIntervals;
            }

            #endregion Drawing Implementation Details
        }
        #endregion TextOnRightLayout class

        #region TextOnLeftLayout class

        /// <summary>
        /// Active layout: the time ruler runs down the left side and the items are stacked to its
        /// right. From left to right the ruler holds a film strip, a black label column, a second
        /// film strip and a connector gap, so items start at TimeTextAndGutterWidth.
        /// </summary>
        private class TextOnLeftLayout : MarkInPanelLayout
        {
            public TextOnLeftLayout(MarkInPanel panel) : base(panel) {}

            /// <summary>
            /// Decorations cover the taller of the viewport and the extent, so the ruler reaches
            /// the bottom of the view even when the items are shorter than it. This height is also
            /// what time codes are scaled against.
            /// </summary>
            private double TotalDecorationHeight
            {
                get { return Math.Max(Scroller.ViewportHeight, Scroller.ExtentHeight); }
            }

            #region Arrange and Measure

            /// <summary>
            /// Measures each item with no limits, makes the desired width the widest item plus the
            /// ruler gutter and the desired height the sum of the item heights, then records the
            /// viewport and extent. As in the other layout, it returns the viewport size and not
            /// the desired size.
            /// </summary>
            public override System.Windows.Size Measure(Size viewport)
            {
                Size desiredSize = new Size();

                    // Measure my Children with infinite height so I can scroll.
                    foreach (ContentControl child in Panel.InternalChildren)
                    {
                        if (child != null)
                        {
                            IMarkInItem timeSpan = child.Content as IMarkInItem;
                            if (timeSpan != null)
                            {
                                // We want to allow the width to be unconstrained if not specified.
                                child.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                                Size childSize = child.DesiredSize;
                                if (childSize.Width + TimeTextAndGutterWidth > desiredSize.Width)
                                {
                                    desiredSize.Width = childSize.Width + TimeTextAndGutterWidth;
                                }

                                desiredSize.Height += childSize.Height;
                            }
                        }
                    }

                    UpdateViewport(viewport);
                    UpdateExtent(desiredSize);

                    Size returnSize = new Size(Scroller.ViewportWidth, Scroller.ViewportHeight);
                    return returnSize;
            }

            /// <summary>
            /// Starts each item at the gutter's right edge, minus the scroll offsets, and stacks
            /// the items downward by their rendered heights.
            /// </summary>
            public override System.Windows.Size Arrange(Size finalViewport)
            {
                UpdateViewport(finalViewport);

                // Reserve space for padding and film strips
                double availableWidth = Panel.ViewportWidth - TimeTextAndGutterWidth;
                double startX = TimeTextAndGutterWidth - Panel.HorizontalOffset;
                double startY = 0 - Panel.VerticalOffset;

                // Arrange the ItemsControl's Children in a vertical StackPanel.
                Point topLeft = new Point(startX, startY);
                foreach (ContentControl child in Panel.InternalChildren)
                {
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            // The width given to items starts as the viewport width minus the
                            // gutter and only ever grows. Once a wider item is met, it and every
                            // item after it get that larger width, while items above keep the
                            // smaller width they were given.
                            if (availableWidth < child.DesiredSize.Width)
                            {
                                availableWidth = child.DesiredSize.Width;
                            }
                            Rect childArrange = new Rect(topLeft, new Size(availableWidth, child.DesiredSize.Height));
                            child.Arrange(childArrange);
                            topLeft.Offset(0, child.RenderSize.Height);
                        }
                    }
                }

                // Arrange sets the extent width from the final item width plus the gutter and
                // keeps the height that Measure stored. Horizontal scrolling therefore reflects
                // the widest item seen during arrange.
                UpdateExtent(new Size(TimeTextAndGutterWidth + availableWidth, Scroller.ExtentHeight));

                return finalViewport;
            }
        
            #endregion Arrange and Measure

            #region Rendering
            /// <summary>
            /// The order sets the stacking. The black label column covers part of the film strip
            /// drawing, the connector fills and overlap rectangles go over that, the mark-in labels
            /// sit on the fills, and the tape-time marker and its bubble are drawn last so they
            /// stay on top. All of this is drawn beneath the child items.
            /// </summary>
            public override void DrawDecorations(DrawingContext dc)
            {
                DrawFilmStripTiles(dc);
                DrawPadding(dc);
                DrawTimeConnectors(dc);
                DrawMarkInTimeCodes(dc);
                DrawLineForCurrentTapeTime(dc);
                DrawTapeTimeTextAndBubble(dc);
            }
            #endregion Rendering

            #region
            /// <summary>
            /// Draws nothing unless a tile brush is set. The left strip sits at x 0 and the right
            /// strip at FilmStripWidth + TimeTextMaxWidth, both shifted by the scroll offsets and
            /// as tall as TotalDecorationHeight.
            /// </summary>
            private void DrawFilmStripTiles(DrawingContext dc)
            {
                if (Panel.FilmStripTileBrush != null)
                {
                    double totalHeight = TotalDecorationHeight;
                    Rect leftSide = new Rect()
                    {
                        X = 0 - Scroller.HorizontalOffset,
                        Y = 0 - Scroller.VerticalOffset,
                        Size = new Size(FilmStripWidth, totalHeight),
                    };
                    Rect rightSide = new Rect()
                    {
                        X = FilmStripWidth + TimeTextMaxWidth - Scroller.HorizontalOffset,
                        Y = 0 - Scroller.VerticalOffset,
                        Size = new Size(FilmStripWidth, totalHeight),
                    };
                    // Frozen WPF brushes cannot be changed, so a frozen brush is cloned before its
                    // viewport and tiling are set. An unfrozen brush is changed in place, and
                    // those changes stay on the property's value.
                    DrawingBrush brush = Panel.FilmStripTileBrush.IsFrozen ? Panel.FilmStripTileBrush.Clone() : Panel.FilmStripTileBrush;
                    brush.ViewportUnits = BrushMappingMode.Absolute;
                    // Ties the tile grid to the scroll offsets so the tiles move with the content.
                    // Each tile is one strip wide and two strips tall, which is 23 by 46 pixels.
                    brush.Viewport = new Rect(new Point(0 - Scroller.HorizontalOffset, 0 - Scroller.VerticalOffset), new Size(FilmStripWidth, 2 * FilmStripWidth));
                    brush.Stretch = Stretch.Fill;
                    brush.TileMode = TileMode.Tile;
                    dc.DrawRectangle(brush, null, leftSide);
                    dc.DrawRectangle(brush, null, rightSide);
                }
            }

            
            /// <summary>
            /// Fills the column between the two film strips with black, for the full decoration
            /// height; mark-in labels and overlap fills are drawn on top of it.
            /// </summary>
            private void DrawPadding(DrawingContext dc)
            {
                Rect paddingRect = new Rect(FilmStripWidth - Scroller.HorizontalOffset, 0 - Scroller.VerticalOffset, TimeTextMaxWidth, TotalDecorationHeight);
                dc.DrawRectangle(Brushes.Black, null, paddingRect);
            }


            /// <summary>
            /// TimeCodeToPixelCoords returns points on the left edge of the label column, so both
            /// points are moved right by one column width to reach the inner film strip, where the
            /// connectors start.
            /// </summary>
            private void DrawTimeConnectors(DrawingContext dc)
            {
                foreach (ContentControl child in Panel.InternalChildren)
                {
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            Point markInTopLeft = TimeCodeToPixelCoords(timeSpan.MarkIn);
                            markInTopLeft.Offset(TimeTextMaxWidth, 0);

                            Point markOutTopLeft = TimeCodeToPixelCoords(timeSpan.MarkOut);
                            // TimeCodeToPixelCoords lifts the range end by a full label height,
                            // and adding that height back puts a mark-out at the range end exactly
                            // on the bottom of the ruler.
                            double offsetMarkOut = timeSpan.MarkOut == TimeRangeEnd ? TimeTextHeight : 0.0;
                            markOutTopLeft.Offset(TimeTextMaxWidth, offsetMarkOut);

                            // The points already include the vertical offset, so this test is in
                            // viewport coordinates. A connector is drawn if either end falls in
                            // the visible height, and connectors with both ends outside it are
                            // skipped.
                            if ((markOutTopLeft.Y >= 0 && markOutTopLeft.Y <= Scroller.ViewportHeight) ||
                                (markInTopLeft.Y >= 0 && markInTopLeft.Y <= Scroller.ViewportHeight))
                            {
                                MarkInListBoxItem markInListItem = child as MarkInListBoxItem;
                                DrawConnectorFill(dc, markInListItem, markInTopLeft, markOutTopLeft);
                                DrawConnectorOutline(dc, markInListItem, markInTopLeft, markOutTopLeft);
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Draws each item's mark-in time on the label column, in item order, skipping labels
            /// that are scrolled out of view or that would collide with the previous visible label.
            /// </summary>
            private void DrawMarkInTimeCodes(DrawingContext dc)
            {
                Size timeCodeSize = new Size(TimeTextMaxWidth, TimeTextHeight);
                // The starting rectangle sits at negative infinity so the first visible label
                // never counts as overlapping.
                Rect prevRect = new Rect(new Point(double.NegativeInfinity, double.NegativeInfinity), timeCodeSize);
                int count = Panel.InternalChildren.Count;
                for (int i = 0; i < count; i++)
                {
                    ContentControl child = Panel.InternalChildren[i] as ContentControl;
                    if (child != null)
                    {
                        IMarkInItem timeSpan = child.Content as IMarkInItem;
                        if (timeSpan != null)
                        {
                            Point topLeft = TimeCodeToPixelCoords(timeSpan.MarkIn);
                            Rect timeCodeDisplayRect = new Rect(topLeft, timeCodeSize);
                            if (topLeft.Y >= 0 && topLeft.Y <= Scroller.ViewportHeight)
                            {
                                // Don't overlap the previous displayed values for time codes.
                                bool draw = !timeCodeDisplayRect.IntersectsWith(prevRect);
                                if (draw)
                                {
                                    // draw the time code string
                                    DrawTimeCodeText(dc, timeSpan.MarkIn, topLeft);
                                }
                                // The rectangle is remembered even when its text was skipped, so
                                // each label is tested against the last visible one and not the
                                // last one drawn.
                                prevRect = timeCodeDisplayRect;
                            }
                        }
                    }
                }
            }

            
            /// <summary>
            /// Shown only while IsWritingFrames is true and a tape time is set. Marks the span from
            /// the current tape time to that time plus ReceivedDelay frames, with both ends clamped
            /// to the decoration height.
            /// </summary>
            private void DrawLineForCurrentTapeTime(DrawingContext dc)
            {
                TimeCode tapeTime = Panel.CurrentTapeTime;
                if (tapeTime != null && Panel.IsWritingFrames)
                {
                    Point pointTapeTime = TimeCodeToPixelCoords(tapeTime);
                    pointTapeTime = ConstrainPoint(pointTapeTime);
                    // ReceivedDelay is added to a clone so that CurrentTapeTime, which may be the
                    // metadata default object shared by every panel, is not changed.
                    TimeCode delayedTapeTime = tapeTime.Clone();
                    delayedTapeTime.TotalFrames += Panel.ReceivedDelay;
                    Point pointDelayedTapeTime = TimeCodeToPixelCoords(delayedTapeTime);
                    pointDelayedTapeTime = ConstrainPoint(pointDelayedTapeTime);
                    // Moves the tape-time end left by one strip, so the rectangle runs from the
                    // left film strip's edge to the label column's edge. For a 30-frame delay, its
                    // height is the screen distance of those 30 frames.
                    pointTapeTime.Offset(-FilmStripWidth, 0);
                    Point pointDelayedUp = pointTapeTime;
                    Point pointDelayedDown = pointDelayedTapeTime;
                    Rect bounds = new Rect(pointDelayedUp, pointDelayedDown);
                    // The brush of the orange pen also fills the rectangle, so it shows as a solid
                    // bar with the same color border.
                    dc.DrawRectangle(Panel.CurrentTapeTimePen.Brush, Panel.CurrentTapeTimePen, bounds);
                }
            }
            

            
            /// <summary>
            /// Draws a white rounded bubble with the tape time in SMPTE form on the label column,
            /// under the same IsWritingFrames and non-null conditions as the marker bar.
            /// </summary>
            private void DrawTapeTimeTextAndBubble(DrawingContext dc)
            {
                TimeCode tapeTime = Panel.CurrentTapeTime;
                if (tapeTime != null && Panel.IsWritingFrames)
                {
                    Point pointTapeTime = TimeCodeToPixelCoords(tapeTime);
                    Rect rectTimeCodeText = new Rect(pointTapeTime, new Size(TimeTextMaxWidth, TimeTextHeight));
                    // Centers the bubble on the tape-time position, then clamps it so the whole
                    // bubble stays inside the decoration height.
                    rectTimeCodeText.Y = pointTapeTime.Y - (TimeTextHeight / 2);
                    rectTimeCodeText = ConstrainRect(rectTimeCodeText);
                    dc.DrawRoundedRectangle(Brushes.White, Panel.CurrentTapeTimePen, rectTimeCodeText, 3, 3);

                    // Display value
                    string smpteFormat = tapeTime.ToString("00:00:00" + (tapeTime.DropFrame ? ";" : ":") + "00");
                    // The separator is a semicolon for drop-frame times and a colon otherwise.
                    // This text uses the dispatcher thread's CurrentCulture, while the other
                    // labels use CurrentUICulture.
                    FormattedText formattedTime = new FormattedText(smpteFormat, Panel.Dispatcher.Thread.CurrentCulture, FlowDirection.LeftToRight, Panel.FontFamily, Panel.FontSize, Panel.CurrentTapeTimePen.Brush);
                    formattedTime.MaxLineCount = 1;
                    formattedTime.MaxTextWidth = TimeTextMaxWidth;
                    formattedTime.TextAlignment = TextAlignment.Center;
                    dc.DrawText(formattedTime, rectTimeCodeText.TopLeft);
                }
            }
            #endregion Rendering Details

            #region Layout Implementation Details

            /// <summary>
            /// Same infinity replacement as the other layout: an unbounded width or height becomes
            /// one label column width or one label height before it reaches the scroller.
            /// </summary>
            private void UpdateViewport(Size newViewport)
            {
                Size oldViewport = new Size(Scroller.ViewportWidth, Scroller.ViewportHeight);

                if (Double.IsInfinity(newViewport.Width))
                {
                    newViewport.Width = TimeTextMaxWidth;
                }

                if (Double.IsInfinity(newViewport.Height))
                {
                    newViewport.Height = TimeTextHeight;
                }

                if (oldViewport != newViewport)
                {
                    oldViewport = newViewport;
                }

                Scroller.UpdateViewport(oldViewport);
            }

            /// <summary>
            /// Passes the given size to the scroller without changes; unlike the text-on-right
            /// layout there is no minimum height here.
            /// </summary>
            private void UpdateExtent(Size newExtent)
            {
                Size oldExtent = new Size(Scroller.ExtentWidth, Scroller.ExtentHeight);
                if (oldExtent != newExtent)
                {
                    oldExtent = newExtent;
                }
                Scroller.UpdateExtent(oldExtent);
            }

            #endregion Layout Implementation Details

            #region Rendering Implementation Details
            /// <summary>
            /// Formats a time as two-digit groups, using a semicolon before the frames for
            /// drop-frame and a colon otherwise, centered in one label box.
            /// </summary>
            private void DrawTimeCodeText(DrawingContext dc, TimeCode timeCode, Point topLeft)
            {
                // Not ideal: hardcoded default format
                string defaultTimeCodeFormat = string.Format("00:00:00{0}00", timeCode.DropFrame ? ";" : ":");
                FormattedText formattedTime = new FormattedText(timeCode.ToString(defaultTimeCodeFormat), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, Panel.FontFamily, Panel.FontSize, Panel.FontBrush);
                formattedTime.MaxTextHeight = TimeTextHeight;
                formattedTime.MaxLineCount = 1;
                formattedTime.MaxTextWidth = TimeTextMaxWidth;
                formattedTime.TextAlignment = TextAlignment.Center;
                dc.DrawText(formattedTime, topLeft);
            }

            /// <summary>
            /// Scales the time's frame offset from the range start against the range length, then
            /// against TotalDecorationHeight, and subtracts the vertical offset. For a 3000-frame
            /// range, 600 pixels of height and frame 1500, y = 300 - VerticalOffset. The result is
            /// then lifted by half a label height (to 292 with a 16-pixel label).
            /// </summary>
            internal Point TimeCodeToPixelCoords(TimeCode timeCode)
            {
                double totalHeight = TotalDecorationHeight;
                int totalFrames = (TimeRangeEnd - TimeRangeStart).TotalFrames;
                int thisFrames = timeCode.TotalFrames - TimeRangeStart.TotalFrames;
                double percentage = (double)thisFrames / (double)totalFrames;
                double y = totalHeight * percentage - Scroller.VerticalOffset;
                double x = FilmStripWidth - Scroller.HorizontalOffset;
                Point result = new Point(x, y);
                // The range end is lifted by a full label height so a label drawn there ends at
                // the bottom edge. The range start is not moved, so its label starts at the top.
                if (timeCode == TimeRangeEnd)
                {
                    result.Offset(0, 0 - TimeTextHeight);
                }
                else if (timeCode != TimeRangeStart)
                {
                    result.Offset(0, 0 - TimeTextHeight / 2);
                    // When the view is not scrolled, a time just after the start that would have
                    // moved above the top is clamped to y 0.
                    if (result.Y < 0 && Scroller.VerticalOffset == 0)
                    {
                        result = new Point(result.X, 0);
                    }
                }
                return result;
            }

            /// <summary>
            /// Fills, at half opacity, the shape from the item's left edge to the mark-in and
            /// mark-out points. Then it paints the strip of the label column between those two y
            /// values at full opacity.
            /// </summary>
            private void DrawConnectorFill(DrawingContext dc, MarkInListBoxItem item, System.Windows.Point markInTopLeft, System.Windows.Point markOutTopLeft)
            {
                Point itemTopLeft = item.TranslatePoint(new Point(), Panel);
                Point itemUpperCurve = new Point(itemTopLeft.X, itemTopLeft.Y);
                Point itemLowerCurve = new Point(itemTopLeft.X, itemTopLeft.Y + item.ActualHeight);
                StreamGeometry streamGeometry = new StreamGeometry();
                using (StreamGeometryContext sgc = streamGeometry.Open())
                {
                    sgc.BeginFigure(itemUpperCurve, true, true);
                    sgc.LineTo(markInTopLeft, true, true);
                    sgc.LineTo(markOutTopLeft, false, true);
                    sgc.LineTo(itemLowerCurve, true, true);
                }

                // draw the connectors, turn off opacity for better rendering...
                Brush fillBrush = item.IsSelected ? Panel.ConnectorSelectedFill : Panel.ConnectorFill;
                if (fillBrush.IsFrozen)
                {
                    fillBrush = fillBrush.Clone();
                }

                // Only the connector geometry is drawn inside PushOpacity and Pop. The overlap
                // rectangle is drawn after Pop, so it gets the brush's own opacity.
                dc.PushOpacity(0.5);
                dc.DrawGeometry(fillBrush, null, streamGeometry);
                dc.Pop();

                // draw the overlap rectangle...
                Point markInOverlapTopLeft = new Point(markInTopLeft.X - TimeTextMaxWidth, markInTopLeft.Y);
                // The rectangle spans from the label column's left edge at the mark-in y to the
                // mark-out point at the column's right edge.
                Rect markInOverlapRect = new Rect(markInOverlapTopLeft, markOutTopLeft);
                dc.DrawRectangle(fillBrush, null, markInOverlapRect);
            }

            /// <summary>
            /// Strokes only the two long edges of the connector: the top from the item to the
            /// mark-in point and across the label column, and the bottom the same way for mark-out.
            /// The sides facing the item and the column are left open.
            /// </summary>
            private void DrawConnectorOutline(DrawingContext dc, MarkInListBoxItem item, System.Windows.Point markInTopLeft, System.Windows.Point markOutTopLeft)
            {
                Point itemTopLeft = item.TranslatePoint(new Point(), Panel);
                Point itemUpperCurve = new Point(itemTopLeft.X, itemTopLeft.Y);
                Point itemLowerCurve = new Point(itemTopLeft.X, itemTopLeft.Y + item.ActualHeight);

                // prepare the connectors...
                Point markInOverlapTopLeft = new Point(markInTopLeft.X - TimeTextMaxWidth, markInTopLeft.Y);
                Point markOutOverlapTopLeft = new Point(markOutTopLeft.X - TimeTextMaxWidth, markOutTopLeft.Y);
                StreamGeometry connectorGeometry = new StreamGeometry();
                using (StreamGeometryContext sgc = connectorGeometry.Open())
                {
                    // An open, unfilled figure, so only its line segments are drawn.
                    sgc.BeginFigure(itemUpperCurve, false, false);
                    sgc.LineTo(markInTopLeft, true, true);
                    sgc.LineTo(markInOverlapTopLeft, true, true);
                }
                // The outline is 2 pixels wide for a selected item and 1 pixel otherwise.
                Pen outlinePen = new Pen(Panel.ConnectorStroke, item.IsSelected ? 2 : 1);
                dc.DrawGeometry(null, outlinePen, connectorGeometry);
                StreamGeometry overlapGeometry = new StreamGeometry();
                using (StreamGeometryContext sgc = overlapGeometry.Open())
                {
                    sgc.BeginFigure(itemLowerCurve, false, false);
                    sgc.LineTo(markOutTopLeft, true, true);
                    sgc.LineTo(markOutOverlapTopLeft, true, true);
                }
                dc.DrawGeometry(null, outlinePen, overlapGeometry);
            }

            /// <summary>
            /// Clamps only y, to the decoration's top and bottom after the vertical offset has been
            /// applied; x is returned unchanged.
            /// </summary>
            private Point ConstrainPoint(Point coord)
            {
                Point result = coord;
                if (result.Y < 0 - Scroller.VerticalOffset)
                {
                    result.Y = 0 - Scroller.VerticalOffset;
                }
                else if (result.Y > TotalDecorationHeight - Scroller.VerticalOffset)
                {
                    result.Y = TotalDecorationHeight - Scroller.VerticalOffset;
                }
                return result;
            }

            /// <summary>
            /// Moves the rectangle down if its top is above the decoration, or up so its bottom
            /// lines up with the decoration's bottom if it runs past it. The height is never
            /// changed.
            /// </summary>
            private Rect ConstrainRect(Rect timeTextRect)
            {
                Rect result = timeTextRect;
                if (result.Top < 0 - Scroller.VerticalOffset)
                {
                    result.Y = 0 - Scroller.VerticalOffset;
                }
                else if (timeTextRect.Bottom > TotalDecorationHeight - Scroller.VerticalOffset)
                {
                    result.Y = TotalDecorationHeight - result.Height - Scroller.VerticalOffset;
                }
                return result;
            }
            #endregion Rendering
        }
        #endregion TextOnLeftLayout class

        #region Dependency Properties

        /// <summary>
        /// Despite its name, this property holds a whole Typeface, which is passed straight to each
        /// FormattedText. Changes to it only cause a re-render; they do not trigger a new measure,
        /// even though label sizes depend on it.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(Typeface), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(new Typeface("Arial"), FrameworkPropertyMetadataOptions.AffectsRender));

        public Typeface FontFamily
        {
            get { return GetValue(FontFamilyProperty) as Typeface; }
            set { SetValue(FontFamilyProperty, value); }
        }

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(MarkInPanel),
            new FrameworkPropertyMetadata((double)14, FrameworkPropertyMetadataOptions.AffectsRender));

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public static readonly DependencyProperty FontBrushProperty =
            DependencyProperty.Register("FontBrush", typeof(Brush), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush FontBrush
        {
            get { return GetValue(FontBrushProperty) as Brush; }
            set { SetValue(FontBrushProperty, value); }
        }

        public static readonly DependencyProperty ConnectorStrokeProperty =
            DependencyProperty.Register("ConnectorStroke", typeof(Brush), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush ConnectorStroke
        {
            get { return GetValue(ConnectorStrokeProperty) as Brush; }
            set { SetValue(ConnectorStrokeProperty, value); }
        }

        public static readonly DependencyProperty ConnectorFillProperty =
            DependencyProperty.Register("ConnectorFill", typeof(Brush), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush ConnectorFill
        {
            get { return GetValue(ConnectorFillProperty) as Brush; }
            set { SetValue(ConnectorFillProperty, value); }
        }

        public static readonly DependencyProperty ConnectorSelectedFillProperty =
            DependencyProperty.Register("ConnectorSelectedFill", typeof(Brush), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(Brushes.Green, FrameworkPropertyMetadataOptions.AffectsRender));

        public Brush ConnectorSelectedFill
        {
            get { return GetValue(ConnectorSelectedFillProperty) as Brush; }
            set { SetValue(ConnectorSelectedFillProperty, value); }
        }

        /// <summary>
        /// Read only by the text-on-right layout, where it sets the width used to measure and
        /// arrange each item. Changes trigger a new measure, arrange and render.
        /// </summary>
        public static readonly DependencyProperty MinChildWidthProperty =
            DependencyProperty.Register(
                "MinChildWidth", 
                typeof(double),
                typeof(MarkInPanel),
                new FrameworkPropertyMetadata(
                    400.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    null,
                    new CoerceValueCallback(OnCoerceMinChildWidth)));

        /// <summary>
        /// A negative, NaN or infinite value is replaced by the default of
        /// FrameworkElement.MinWidth; any other value passes through.
        /// </summary>
        private static object OnCoerceMinChildWidth(DependencyObject obj, object baseValue)
        {
            object result = baseValue;
            MarkInPanel panel = obj as MarkInPanel;

            if (panel != null)
            {
                double minWidth = (double)baseValue;
                if (minWidth < 0 || Double.IsNaN(minWidth) || Double.IsInfinity(minWidth))
                {
                    result = FrameworkElement.MinWidthProperty.DefaultMetadata.DefaultValue;
                }
            }

            return result;
        }

        public double MinChildWidth
        {
            get { return (double)GetValue(MinChildWidthProperty); }
            set { SetValue(MinChildWidthProperty, value); }
        }

        public static readonly DependencyProperty FilmStripTileBrushProperty =
            DependencyProperty.Register("FilmStripTileBrush", typeof(DrawingBrush), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public DrawingBrush FilmStripTileBrush
        {
            get { return GetValue(FilmStripTileBrushProperty) as DrawingBrush; }
            set { SetValue(FilmStripTileBrushProperty, value); }
        }

        /// <summary>
        /// Forwards to the current strategy so templates and other code can match the ruler's film
        /// strip width.
        /// </summary>
        public double FilmStripWidth { get { return layoutStrategy.FilmStripWidth; } }

        public double TimeTextMaxWidth { get { return layoutStrategy.TimeTextMaxWidth; } }

        /// <summary>
        /// Returns a new 3-pixel orange pen on every read, so each drawing call gets a separate pen
        /// object.
        /// </summary>
        public Pen CurrentTapeTimePen { get { return new Pen(Brushes.Orange, 3); } }

        public static readonly DependencyProperty IsWritingFramesProperty =
            DependencyProperty.Register("IsWritingFrames", typeof(bool), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsWritingFrames
        {
            get { return (bool)GetValue(IsWritingFramesProperty); }
            set { SetValue(IsWritingFramesProperty, value); }
        }

        /// <summary>
        /// The default TimeCode in the metadata is a single object shared by every panel that has
        /// no local value.
        /// </summary>
        public static readonly DependencyProperty CurrentTapeTimeProperty =
            DependencyProperty.Register("CurrentTapeTime", typeof(TimeCode), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(new TimeCode(29.97, false), FrameworkPropertyMetadataOptions.AffectsRender));

        public TimeCode CurrentTapeTime
        {
            get { return GetValue(CurrentTapeTimeProperty) as TimeCode; }
            set { SetValue(CurrentTapeTimeProperty, value); }
        }

        /// <summary>
        /// Frame count added to the current tape time to find the far end of the marker bar; zero
        /// gives a zero-height bar.
        /// </summary>
        public static readonly DependencyProperty ReceivedDelayProperty =
            DependencyProperty.Register("ReceivedDelay", typeof(int), typeof(MarkInPanel),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int ReceivedDelay
        {
            get { return (int)GetValue(ReceivedDelayProperty); }
            set { SetValue(ReceivedDelayProperty, value); }
        }
        #endregion Dependency Properties

        #region Layout & Rendering

        /// <summary>
        /// Set once in the constructor, and all measure, arrange, render and IScrollInfo calls go
        /// through it.
        /// </summary>
        MarkInPanelLayout layoutStrategy;

        /// <summary>
        /// The text-on-left layout is the strategy every panel is built with.
        /// </summary>
        public MarkInPanel()
        {
            layoutStrategy = new TextOnLeftLayout(this);
        }

        protected override Size MeasureOverride(Size viewport)
        {
            return layoutStrategy.Measure(viewport);
        }

        protected override Size ArrangeOverride(Size finalViewport)
        {
            return layoutStrategy.Arrange(finalViewport);
        }

        /// <summary>
        /// A Panel draws its own OnRender content beneath its child visuals, so the decorations
        /// appear behind the items.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            layoutStrategy.DrawDecorations(dc);
        }
        #endregion Layout & Rendering

        #region ScrollViewer Control Properties and Methods

        #region IScrollInfo (Strategy) Implementation

        // IScrollInfo is implemented on the panel, but forwarded to the Layout
        // strategies so they can control the scrolling behavior that updates
        // the display


        public bool CanHorizontallyScroll
        {
            get { return layoutStrategy.Scroller.CanHorizontallyScroll; }
            set { layoutStrategy.Scroller.CanHorizontallyScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return layoutStrategy.Scroller.CanVerticallyScroll; }
            set { layoutStrategy.Scroller.CanVerticallyScroll = value; }
        }

        public double ExtentHeight
        {
            get { return layoutStrategy.Scroller.ExtentHeight; }
        }

        public double ExtentWidth
        {
            get { return layoutStrategy.Scroller.ExtentWidth; }
        }

        public double HorizontalOffset
        {
            get { return layoutStrategy.Scroller.HorizontalOffset; }
        }

        public void LineLeft()
        {
            layoutStrategy.Scroller.LineLeft();
        }

        public void LineRight()
        {
            layoutStrategy.Scroller.LineRight();
        }

        public void LineDown()
        {
            layoutStrategy.Scroller.LineDown();
        }

        public void LineUp()
        {
            layoutStrategy.Scroller.LineUp();
        }

        public System.Windows.Rect MakeVisible(System.Windows.Media.Visual visual, System.Windows.Rect rectangle)
        {
            return layoutStrategy.Scroller.MakeVisible(visual, rectangle);
        }

        public void MouseWheelLeft()
        {
            layoutStrategy.Scroller.MouseWheelLeft();
        }

        public void MouseWheelRight()
        {
            layoutStrategy.Scroller.MouseWheelRight();
        }

        public void MouseWheelDown()
        {
            layoutStrategy.Scroller.MouseWheelDown();
        }

        public void MouseWheelUp()
        {
            layoutStrategy.Scroller.MouseWheelUp();
        }

        public void PageLeft()
        {
            layoutStrategy.Scroller.PageLeft();
        }

        public void PageRight()
        {
            layoutStrategy.Scroller.PageRight();
        }

        public void PageDown()
        {
            layoutStrategy.Scroller.PageDown();
        }

        public void PageUp()
        {
            layoutStrategy.Scroller.PageUp();
        }

        /// <summary>
        /// The ScrollViewer assigns itself here, and the value is kept on the strategy's scroller.
        /// </summary>
        public System.Windows.Controls.ScrollViewer ScrollOwner
        {
            get { return layoutStrategy.Scroller.ScrollOwner; }
            set { layoutStrategy.Scroller.ScrollOwner = value; }
        }

        public void SetHorizontalOffset(double offset)
        {
            layoutStrategy.Scroller.SetHorizontalOffset(offset);
        }

        public void SetVerticalOffset(double offset)
        {
            // The offset is stored in the scroller; the layouts read it back through
            // VerticalOffset and Scroller.VerticalOffset when arranging and drawing.
            layoutStrategy.Scroller.SetVerticalOffset(offset);
        }

        public double VerticalOffset
        {
            get { return layoutStrategy.Scroller.VerticalOffset; }
        }

        public double ViewportHeight
        {
            get { return layoutStrategy.Scroller.ViewportHeight; }
        }

        public double ViewportWidth
        {
            get { return layoutStrategy.Scroller.ViewportWidth; }
        }

        #endregion IScrollInfo (Strategy) Implementation

        #endregion ScrollViewer Control Properties and Methods
    }
}
