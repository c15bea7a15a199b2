/*
 * Lays out a two-thumb range selector. A Start thumb and an End thumb sit between Minimum and
 * Maximum, and repeat buttons fill the gaps before, between and after them. Coercion of StartValue
 * and EndValue keeps Start below End and both inside the range. A change to either value
 * re-coerces the other and raises the bubbling SelectedRangeChanged event, and a change to Minimum
 * or Maximum re-coerces both. The five parts are stored in a nested bookkeeper that also serves
 * WPF's visual-child enumeration, and measure and arrange go to a layout strategy object that is
 * replaced whenever Orientation changes.
 */
namespace Obratia.Soa.Application.Pipeline.Controls.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class DoubleTrack : FrameworkElement
    {
        /// <summary>
        /// Borrowed from RangeBase so the same property identity works in styles and bindings;
        /// AffectsArrange makes any change reposition the parts, and the callback re-coerces both
        /// selection values against the new bound.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            RangeBase.MinimumProperty.AddOwner(typeof(DoubleTrack), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnRangePropertyChanged));

        public static readonly DependencyProperty MaximumProperty =
            RangeBase.MaximumProperty.AddOwner(typeof(DoubleTrack), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange, OnRangePropertyChanged));

        /// <summary>
        /// AffectsMeasure is needed because switching orientation swaps the layout strategy, and
        /// the new strategy must measure again rather than only re-arrange.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            Track.OrientationProperty.AddOwner(typeof(DoubleTrack), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure, OnOrientationPropertyChanged));

        /// <summary>
        /// Two-way binding by default, so a bound source receives the coerced value, not the value
        /// that was assigned.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register("StartValue", typeof(double), typeof(DoubleTrack),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStartValuePropertyChanged, OnCoerceBeginValueProperty));

        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register("EndValue", typeof(double), typeof(DoubleTrack),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEndValuePropertyChanged, OnCoerceEndValueProperty));

        public static readonly RoutedEvent SelectedRangeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedRangeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DoubleTrack));

        /// <summary>
        /// Keys for the five part slots; each key holds at most one visual at a time.
        /// </summary>
        private enum ChildId
        {
            DecreaseStartRepeatButton,
            MiddleRepeatButton,
            IncreaseEndRepeatButton,
            StartThumb,
            EndThumb
        }

        /// <summary>
        /// Keeps the visual tree and the named part slots in step: the VisualCollection is parented
        /// to the DoubleTrack, and the dictionary records which visual fills which slot.
        /// </summary>
        private class VisualBookkeeper
        {
            private DoubleTrack parent;

            private VisualCollection visualChildren;

            private Dictionary<ChildId, Visual> childBookmarks;

            public VisualBookkeeper(DoubleTrack parent)
            {
                this.parent = parent;
                this.childBookmarks = new Dictionary<ChildId, Visual>();
                this.visualChildren = new VisualCollection(parent);
            }

            /// <summary>
            /// Counts only non-null entries, and that result becomes VisualChildrenCount for WPF.
            /// </summary>
            public int ChildCount
            {
                get
                {
                    int count = 0;
                    foreach (Visual visual in visualChildren)
                    {
                        if (visual != null)
                        {
                            count++;
                        }
                    }

                    return count;
                }
            }

            /// <summary>
            /// Indexes in insertion order, not in ChildId order, so the visual order follows the
            /// order in which parts were assigned.
            /// </summary>
            public Visual this[int index]
            {
                get
                {
                    return visualChildren[index];
                }
            }

            public Visual GetChild(ChildId childId)
            {
                Visual child;
                return childBookmarks.TryGetValue(childId, out child) ? child : null;
            }

            /// <summary>
            /// A null or an identical value is ignored, so assigning null leaves the current part
            /// in place rather than removing it.
            /// </summary>
            public void SetChild(ChildId childId, Visual value)
            {
                Visual child = childBookmarks.ContainsKey(childId) ? childBookmarks[childId] : null;
                if (child != value && value != null)
                {
                    UpdateChild(childId, value);
                }
            }

            /// <summary>
            /// The old visual must leave the collection before the new one is added, or both would
            /// stay visual children of the track. The replacement goes to the end of the
            /// collection, which puts it last in drawing order.
            /// </summary>
            private void UpdateChild(ChildId childId, Visual newChild)
            {
                Visual currentChild = childBookmarks.ContainsKey(childId) ? childBookmarks[childId] : null;
                if (currentChild != null && visualChildren.Contains(currentChild))
                {
                    visualChildren.Remove(currentChild);
                }

                visualChildren.Add(newChild);
                childBookmarks[childId] = newChild;
            }
        }

        /// <summary>
        /// Created once per instance; the part properties below read and write their slots through
        /// it.
        /// </summary>
        private VisualBookkeeper bookkeeper;

        /// <summary>
        /// Starts as horizontal to match the Orientation default, because the change callback only
        /// runs when the value actually changes.
        /// </summary>
        private LayoutStrategy layoutStrategy;

        public DoubleTrack()
        {
            this.bookkeeper = new VisualBookkeeper(this);
            this.layoutStrategy = new HorizontalStrategy(this);
        }

        public event RoutedEventHandler SelectedRangeChanged
        {
            add
            {
                AddHandler(SelectedRangeChangedEvent, value);
            }

            remove
            {
                RemoveHandler(SelectedRangeChangedEvent, value);
            }
        }

        public double Minimum
        {
            set { SetValue(MinimumProperty, value); }
            get { return (double)GetValue(MinimumProperty); }
        }

        public double Maximum
        {
            set { SetValue(MaximumProperty, value); }
            get { return (double)GetValue(MaximumProperty); }
        }

        public Orientation Orientation
        {
            set { SetValue(OrientationProperty, value); }
            get { return (Orientation)GetValue(OrientationProperty); }
        }

        public double StartValue
        {
            set { SetValue(StartValueProperty, value); }
            get { return (double)GetValue(StartValueProperty); }
        }

        public double EndValue
        {
            set { SetValue(EndValueProperty, value); }
            get { return (double)GetValue(EndValueProperty); }
        }

        public RepeatButton DecreaseStartRepeatButton
        {
            get { return bookkeeper.GetChild(ChildId.DecreaseStartRepeatButton) as RepeatButton; }
            set { bookkeeper.SetChild(ChildId.DecreaseStartRepeatButton, value); }
        }

        public RepeatButton MiddleRepeatButton
        {
            get { return bookkeeper.GetChild(ChildId.MiddleRepeatButton) as RepeatButton; }
            set { bookkeeper.SetChild(ChildId.MiddleRepeatButton, value); }
        }

        public RepeatButton IncreaseEndRepeatButton
        {
            get { return bookkeeper.GetChild(ChildId.IncreaseEndRepeatButton) as RepeatButton; }
            set { bookkeeper.SetChild(ChildId.IncreaseEndRepeatButton, value); }
        }

        public Thumb StartThumb
        {
            get { return bookkeeper.GetChild(ChildId.StartThumb) as Thumb; }
            set { bookkeeper.SetChild(ChildId.StartThumb, value); }
        }

        public Thumb EndThumb
        {
            get { return bookkeeper.GetChild(ChildId.EndThumb) as Thumb; }
            set { bookkeeper.SetChild(ChildId.EndThumb, value); }
        }

        /// <summary>
        /// Converts a pixel distance along the track into a distance in value units, in proportion
        /// to RenderSize.Width. Example: Minimum 0, Maximum 100, width 200 and 50 pixels give
        /// 50/200 × 100 = 25. A zero width yields infinity or NaN, which the check below turns into
        /// 0. A negative range is treated as 0.
        /// </summary>
        public double PixelLengthToValueRange(double pixels)
        {
            double range = Math.Max(0, Maximum - Minimum);
            double trackLength = RenderSize.Width;
            double pixelLengthToTrackLengthRatio = pixels / trackLength;
            double trackClickLength = pixelLengthToTrackLengthRatio * range;

            // Maximum or Minimum or both could be NaN or Inf
            if (double.IsNaN(trackClickLength) || double.IsInfinity(trackClickLength))
            {
                trackClickLength = 0;
            }

            return trackClickLength;
        }

        /// <summary>
        /// WPF walks the track's visual children through this count and GetVisualChild, so both
        /// must agree with the bookkeeper's collection.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return bookkeeper.ChildCount;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return bookkeeper[index];
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return layoutStrategy.Measure(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return layoutStrategy.Arrange(finalSize);
        }

        /// <summary>
        /// Static callback registered in the metadata; it forwards to the instance so the layout
        /// strategy can be replaced.
        /// </summary>
        private static void OnOrientationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleTrack doubleTrack = obj as DoubleTrack;

            if (doubleTrack != null)
            {
                doubleTrack.OnOrientationChanged((Orientation)args.NewValue);
            }
        }

        /// <summary>
        /// Applies two checks in order. First, a Start at or past End is pulled to End − 1. Second,
        /// a Start below Minimum is raised to Minimum, and this clamp wins. Example: Minimum 0, End
        /// 6, an assigned Start of 8 becomes 5, and an assigned Start of −3 becomes 0.
        /// </summary>
        private static object OnCoerceBeginValueProperty(DependencyObject obj, object baseValue)
        {
            DoubleTrack doubleTrack = obj as DoubleTrack;

            double newSelectionStart = (double)baseValue;

            if (doubleTrack != null)
            {
                if (newSelectionStart >= doubleTrack.EndValue)
                {
                    newSelectionStart = doubleTrack.EndValue - 1;
                }

                if (newSelectionStart < doubleTrack.Minimum)
                {
                    newSelectionStart = doubleTrack.Minimum;
                }
            }

            return newSelectionStart;
        }

        /// <summary>
        /// Mirrors the Start coercion. An End at or below Start becomes Start + 1, and then
        /// anything above Maximum is cut to Maximum. Example: Start 4, Maximum 10, an assigned End
        /// of 3 becomes 5, and one of 12 becomes 10.
        /// </summary>
        private static object OnCoerceEndValueProperty(DependencyObject obj, object baseValue)
        {
            double newSelectionEnd = (double)baseValue;
            DoubleTrack doubleTrack = obj as DoubleTrack;

            if (doubleTrack != null)
            {
                if (newSelectionEnd <= doubleTrack.StartValue)
                {
                    newSelectionEnd = doubleTrack.StartValue + 1;
                }

                if (newSelectionEnd > doubleTrack.Maximum)
                {
                    newSelectionEnd = doubleTrack.Maximum;
                }
            }

            return newSelectionEnd;
        }

        /// <summary>
        /// Re-evaluates EndValue against the new Start. If that changes EndValue, its own callback
        /// runs, re-coerces StartValue and raises the event a second time.
        /// </summary>
        private static void OnStartValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleTrack doubleTrack = obj as DoubleTrack;

            if (doubleTrack != null)
            {
                doubleTrack.CoerceValue(EndValueProperty);
                doubleTrack.OnRaiseSelectedRangeChanged();
            }
        }

        /// <summary>
        /// Counterpart of the Start callback: it revalidates StartValue against the new End before
        /// announcing the change.
        /// </summary>
        private static void OnEndValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleTrack doubleTrack = obj as DoubleTrack;

            if (doubleTrack != null)
            {
                doubleTrack.CoerceValue(StartValueProperty);
                doubleTrack.OnRaiseSelectedRangeChanged();
            }
        }

        /// <summary>
        /// Start is coerced before End, so End is checked against the already adjusted Start. No
        /// event is raised here directly; it comes from the value callbacks if a coerced value
        /// actually changes.
        /// </summary>
        private static void OnRangePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleTrack doubleTrack = obj as DoubleTrack;

            if (doubleTrack != null)
            {
                doubleTrack.CoerceValue(StartValueProperty);
                doubleTrack.CoerceValue(EndValueProperty);
            }
        }

        /// <summary>
        /// Only the strategy object is replaced here; the AffectsMeasure flag on Orientation is
        /// what schedules the new layout pass.
        /// </summary>
        private void OnOrientationChanged(Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                layoutStrategy = new HorizontalStrategy(this);
            }
            else
            {
                layoutStrategy = new VerticalStrategy(this);
            }
        }

        private void OnRaiseSelectedRangeChanged()
        {
            RaiseEvent(new RoutedEventArgs(SelectedRangeChangedEvent));
        }

        /// <summary>
        /// Base for the orientation-specific measure and arrange logic; each strategy holds a
        /// back-reference to read the track's parts and values.
        /// </summary>
        private abstract class LayoutStrategy
        {
            private DoubleTrack parent;

            public LayoutStrategy(DoubleTrack parent)
            {
                this.parent = parent;
            }

            public abstract Size Measure(Size availableSize);

            public abstract Size Arrange(Size finalSize);

            protected DoubleTrack DoubleTrack
            {
                get { return parent; }
            }

            /// <summary>
            /// Clamps a length into the span from 0 to trackLength, and NaN becomes trackLength.
            /// Example: with a track of 200, a length of −3 becomes 0 and 250 becomes 200.
            /// </summary>
            public static void CoercePixelLength(ref double componentLength, double trackLength)
            {
                if (componentLength < 0)
                {
                    componentLength = 0;
                }
                else if (componentLength > trackLength || double.IsNaN(componentLength))
                {
                    componentLength = trackLength;
                }
            }
        }

        private class HorizontalStrategy : LayoutStrategy
        {
            public HorizontalStrategy(DoubleTrack parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Only the thumbs are measured: the desired width is the sum of their widths and the
            /// height is the taller of the two. Example: thumbs of 10×20 and 12×18 give 22×20.
            /// Repeat buttons add no desired size.
            /// </summary>
            public override Size Measure(Size availableSize)
            {
                Size measuredSize = new Size(0.0, 0.0);
                if (DoubleTrack.StartThumb != null)
                {
                    DoubleTrack.StartThumb.Measure(availableSize);
                    measuredSize.Width = DoubleTrack.StartThumb.DesiredSize.Width;

                    measuredSize.Height = DoubleTrack.StartThumb.DesiredSize.Height;
                }

                if (DoubleTrack.EndThumb != null)
                {
                    DoubleTrack.EndThumb.Measure(availableSize);
                    measuredSize.Width += DoubleTrack.EndThumb.DesiredSize.Width;

                    if (DoubleTrack.EndThumb.DesiredSize.Height > measuredSize.Height)
                    {
                        measuredSize.Height = DoubleTrack.EndThumb.DesiredSize.Height;
                    }
                }

                return measuredSize;
            }

            /// <summary>
            /// Every part gets an explicit rectangle, and the whole final size is claimed.
            /// </summary>
            public override Size Arrange(Size finalSize)
            {
                Dictionary<UIElement, Rect> positions = ComputeSliderPositions(finalSize);
                foreach (KeyValuePair<UIElement, Rect> kvp in positions)
                {
                    UIElement element = kvp.Key;
                    Rect position = kvp.Value;
                    element.Arrange(position);
                }

                return finalSize;
            }

            /// <summary>
            /// Splits the width between the thumbs, which keep their desired widths, and the
            /// remaining track length. That length is shared in proportion to the values. Example:
            /// width 220, thumbs 10 wide, Minimum 0, Maximum 100, Start 20, End 70. The track
            /// length is 200, startLevel 40, endLevel 60 and the interval 100, so the parts run
            /// 0–40, 40–50, 50–150, 150–160 and 160–220.
            /// </summary>
            private Dictionary<UIElement, Rect> ComputeSliderPositions(Size finalSize)
            {
                Dictionary<UIElement, Rect> positions = new Dictionary<UIElement, Rect>();

                // A reversed range counts as 0, and the two value offsets are capped at the range.
                double realRange = Math.Max(0, DoubleTrack.Maximum - DoubleTrack.Minimum);
                double valueUpToBegin = Math.Min(realRange, DoubleTrack.StartValue - DoubleTrack.Minimum);
                double valueFromEnd = Math.Min(realRange, DoubleTrack.Maximum - DoubleTrack.EndValue);

                double beginThumbLength = DoubleTrack.StartThumb != null ? DoubleTrack.StartThumb.DesiredSize.Width : 0;
                double endThumbLength = DoubleTrack.EndThumb != null ? DoubleTrack.EndThumb.DesiredSize.Width : 0;

                double trackLength = finalSize.Width - beginThumbLength - endThumbLength;

                double startLevel = (valueUpToBegin * trackLength) / realRange;
                double endLevel = (valueFromEnd * trackLength) / realRange;
                double intervalLength = trackLength - endLevel - startLevel;

                // Each length is clamped against the full final width rather than the reduced
                // track length, so no single rectangle can exceed the control.
                LayoutStrategy.CoercePixelLength(ref beginThumbLength, finalSize.Width);
                LayoutStrategy.CoercePixelLength(ref endThumbLength, finalSize.Width);
                LayoutStrategy.CoercePixelLength(ref startLevel, finalSize.Width);
                LayoutStrategy.CoercePixelLength(ref endLevel, finalSize.Width);
                LayoutStrategy.CoercePixelLength(ref intervalLength, finalSize.Width);

                Point origin = new Point(0, 0);
                Size size = new Size(startLevel, finalSize.Height);
                if (DoubleTrack.DecreaseStartRepeatButton != null)
                {
                    positions.Add(DoubleTrack.DecreaseStartRepeatButton, new Rect(origin, size));
                }

                // The origin advances even when a part is missing, so the remaining parts keep
                // their positions.
                origin.Offset(startLevel, 0);
                size = new Size(beginThumbLength, finalSize.Height);
                if (DoubleTrack.StartThumb != null)
                {
                    positions.Add(DoubleTrack.StartThumb, new Rect(origin, size));
                }

                origin.Offset(beginThumbLength, 0);
                size = new Size(intervalLength, finalSize.Height);
                if (DoubleTrack.MiddleRepeatButton != null)
                {
                    positions.Add(DoubleTrack.MiddleRepeatButton, new Rect(origin, size));
                }

                origin.Offset(intervalLength, 0);
                size = new Size(endThumbLength, finalSize.Height);
                if (DoubleTrack.EndThumb != null)
                {
                    positions.Add(DoubleTrack.EndThumb, new Rect(origin, size));
                }

                origin.Offset(endThumbLength, 0);
                size = new Size(endLevel, finalSize.Height);
                if (DoubleTrack.IncreaseEndRepeatButton != null)
                {
                    positions.Add(DoubleTrack.IncreaseEndRepeatButton, new Rect(origin, size));
                }

                return positions;
            }
        }

        private class VerticalStrategy : LayoutStrategy
        {
            public VerticalStrategy(DoubleTrack parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Mirrors the horizontal measure on the other axis: the thumb heights are summed and
            /// the width is the wider of the two thumbs.
            /// </summary>
            public override Size Measure(Size availableSize)
            {
                Size measuredSize = new Size(0.0, 0.0);
                if (DoubleTrack.StartThumb != null)
                {
                    DoubleTrack.StartThumb.Measure(availableSize);
                    measuredSize.Width = DoubleTrack.StartThumb.DesiredSize.Width;

                    measuredSize.Height = DoubleTrack.StartThumb.DesiredSize.Height;
                }

                if (DoubleTrack.EndThumb != null)
                {
                    DoubleTrack.EndThumb.Measure(availableSize);
                    measuredSize.Height += DoubleTrack.EndThumb.DesiredSize.Height;

                    if (DoubleTrack.EndThumb.DesiredSize.Width > measuredSize.Width)
                    {
                        measuredSize.Width = DoubleTrack.EndThumb.DesiredSize.Width;
                    }
                }

                return measuredSize;
            }

            public override Size Arrange(Size finalSize)
            {
                throw new NotSupportedException("Vertical arrangement is not supported.");
            }
        }
    }
}
