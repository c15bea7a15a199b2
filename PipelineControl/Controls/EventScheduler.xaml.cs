/*
 * Supplies the item container and event argument types for an event scheduler list. The item type
 * takes its own default style, turns off arrow-key and tab navigation inside itself, and ignores
 * mouse enter, move, leave and button-down notifications. One argument type carries a selected
 * start and duration; the other is a routed-event argument that carries the item that was
 * right-clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    public class EventSchedulerItem : ListBoxItem
    {
        static EventSchedulerItem()
        {
            // Points the default style lookup at this type, so a style keyed by EventSchedulerItem
            // is used instead of the plain ListBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EventSchedulerItem),
                new FrameworkPropertyMetadata(typeof(EventSchedulerItem)));

            // To overcome the associated ListBox's arrow key navigations when items are focused, disable
            // arrow-key navigation.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(EventSchedulerItem),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
            // Tab navigation is turned off for the same reason as arrow-key navigation above.
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(EventSchedulerItem),
                new FrameworkPropertyMetadata(KeyboardNavigationMode.None));
        }

        public EventSchedulerItem() { }
        /// <summary>
        /// These empty overrides never call the base, so the inherited ListBoxItem reactions to the
        /// mouse, such as selecting the item on left-click, do not run.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e) { }
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e) { }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e) { }
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }
        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e) { }
    }

    /// Event argument to capture the start time and duration selected by the user
    public class TimeRangeSelectedArgs
    {
        private TimeSpan start;
        private TimeSpan duration;

        /// <summary>
        /// Both values are stored as given; no range check is made, so a negative duration is
        /// accepted.
        /// </summary>
        public TimeRangeSelectedArgs(TimeSpan start, TimeSpan duration)
        {
            this.start = start;
            this.duration = duration;
        }

        public TimeSpan Start
        {
            get { return start; }
        }
        public TimeSpan Duration
        {
            get { return duration; }
        }
    }

    public class WrapAroundItemRightClickedArgs : RoutedEventArgs
    {
        /// <summary>
        /// The base call ties these arguments to EventScheduler.WrapAroundItemRightClickedEvent, so
        /// raising them reaches that event's handlers; clickedItem is not checked for null.
        /// </summary>
        public WrapAroundItemRightClickedArgs(EventSchedulerItem clickedItem)
            : base(EventScheduler.WrapAroundItemRightClickedEvent)
        {
            ClickedItem = clickedItem;
        }
        public EventSchedulerItem ClickedItem { get; private set; }
    }
}
