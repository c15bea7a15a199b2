/*
 * Connects an EventScheduler timeline and its toolbar to a ScheduleClipsViewModel. Clip data,
 * selection, recording/preview state and frame times flow in through bindings. Zoom changes, from
 * the slider or from Ctrl+mouse wheel, go through the view model's ZoomLevel and are turned into
 * the scheduler's TimeScale and tick interval in OnZoomValueChanged. The scroll position is
 * restored once on first load and afterwards only written back to the view model. Dragging a time
 * range on the scheduler creates a clip through NewClipCommand.
 */
using System;
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for ScheduleClipsView.xaml
    /// </summary>
    public partial class ScheduleClipsView
    {
        public ScheduleClipsView()
        {
            InitializeComponent();

            Scheduler.Style = null;
            Scheduler.ItemTemplate = BaseView.GetDataTemplate(typeof(ClipView), typeof(ClipViewModel));
            Scheduler.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ClipViewModels"));
            Scheduler.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedClipViewModel"));
            // Recording and preview modes on the scheduler follow the view model's engine and
            // preview flags. The two time properties come from the nested DocumentModel.
            Scheduler.SetBinding(EventScheduler.IsInRecordingModeProperty, new Binding("IsEngineActive"));
            Scheduler.SetBinding(EventScheduler.IsInPreviewModeProperty, new Binding("IsPreviewingFrames"));
            Scheduler.SetBinding(EventScheduler.CurrentFrameTimeProperty, new Binding("DocumentModel.CurrentFrameTime"));
            Scheduler.SetBinding(EventScheduler.LastFrameWriteTimeProperty, new Binding("DocumentModel.CurrentEngineTime"));
            
            Scheduler.TimeRangeSelected += OnSchedulerTimeRangeSelected;
            Scheduler.SelectionChanged += OnSchedulerSelectionChanged;
            Scheduler.Loaded += OnSchedulerLoaded;

            Zoom.SetBinding(Slider.ValueProperty, new Binding("ZoomLevel"));
            Zoom.ValueChanged += OnZoomValueChanged;

            NewClip.SetBinding(Button.CommandProperty, new Binding("NewClipCommand"));
            DeleteClip.SetBinding(Button.CommandProperty, new Binding("DeleteClipCommand"));
            Info.SetBinding(Button.CommandProperty, new Binding("EditClipCommand"));
            Play.SetBinding(Button.CommandProperty, new Binding("PlayClipCommand"));
            Pause.SetBinding(Button.CommandProperty, new Binding("PauseClipCommand"));
            Stop.SetBinding(Button.CommandProperty, new Binding("StopClipCommand"));
            // The navigation buttons bind to commands exposed by the Scheduler control itself
            // rather than the view model, so each binding sets Source explicitly.
            FirstClip.SetBinding(Button.CommandProperty, new Binding("SelectFirstItem") {Source = Scheduler});
            LastClip.SetBinding(Button.CommandProperty, new Binding("SelectLastItem") {Source = Scheduler});
            NextClip.SetBinding(Button.CommandProperty, new Binding("SelectNextItem") {Source = Scheduler});
            PreviousClip.SetBinding(Button.CommandProperty, new Binding("SelectPreviousItem") {Source = Scheduler});
            CurrentTime.SetBinding(Button.CommandProperty, new Binding("ScrollToCurrentTime") { Source = Scheduler });

            // Handled as a routed event on this view, so right-clicks raised anywhere inside the
            // scheduler arrive here.
            AddHandler(EventScheduler.WrapAroundItemRightClickedEvent, new WrapAroundItemRightClickedHandler(OnWrapAroundItemRightClicked));
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Only Ctrl+wheel zooms. Without Ctrl the event is left unhandled and scrolls
            // normally.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ScheduleClipsViewModel viewModel = DataContext as ScheduleClipsViewModel;
                if (viewModel != null)
                {
                    // The step is one percent of the slider range, scaled by 2 per 100 wheel
                    // units. For example, with a range of 0 to 180 the step is 1.8, and a Delta of
                    // 120 gives a count of 2.4, so ZoomLevel moves by 4.32.
                    double increment = (Zoom.Maximum - Zoom.Minimum) / 100.0;
                    // Modify the zoom by the number of times the scroll wheel was rolled
                    double count = 2 * (Math.Abs(e.Delta) / 100.0);
                    double delta = e.Delta > 0 ? increment : -increment;

                    delta *= count;

                    // Zoom goes through the view model's ZoomLevel, the property the Zoom slider
                    // is bound to, rather than setting the slider directly. Marking the event
                    // handled keeps the scroll viewer from also scrolling.
                    viewModel.ZoomLevel += delta;
                    e.Handled = true;

                }
            }

            base.OnPreviewMouseWheel(e);
        }

        void OnSchedulerLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the restore run only on the first load, not on any later reload.
            Scheduler.Loaded -= OnSchedulerLoaded;

            ScheduleClipsViewModel viewModel = DataContext as ScheduleClipsViewModel;
            if (viewModel != null)
            {
                // The saved offset is applied before the binding is created because a
                // OneWayToSource binding pushes the control's current value to the source as soon
                // as it is set. Binding first would overwrite the saved offset.
                Scheduler.SetVerticalOffsetPercent(viewModel.VerticalOffsetPercent);
            }

            Binding verticalOffsetBinding = new Binding("VerticalOffsetPercent") { Mode = BindingMode.OneWayToSource };
            Scheduler.SetBinding(EventScheduler.VerticalOffsetPercentProperty, verticalOffsetBinding);
        }

        private void OnSchedulerTimeRangeSelected(object sender, TimeRangeSelectedArgs args)
        {
            ScheduleClipsViewModel viewModel = DataContext as ScheduleClipsViewModel;
            if (viewModel != null)
            {
                // The dragged range becomes the new clip's start and duration. The clip is created
                // only if the command allows it.
                NewClipCommandArgs commandArgs = new NewClipCommandArgs(args.Start, args.Duration);
                if (viewModel.NewClipCommand.CanExecute(commandArgs))
                {
                    viewModel.NewClipCommand.Execute(commandArgs);
                }
            }
        }

        private void OnSchedulerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ZoomAndScrollCurrentItemIntoView();
        }

        private void OnZoomValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double currentValue = e.NewValue;
            // The slider value is converted to a percentage of its range to choose the tick
            // interval. For example, with a range of 0 to 180, a value of 45 is exactly 25%, which
            // is not below 25.0, so it falls into the FifteenMinutes band.
            double percentValue = ((currentValue - Zoom.Minimum) / (Zoom.Maximum - Zoom.Minimum)) * 100;
            
            TimeInterval interval = TimeInterval.OneMinute;

            if (percentValue < 12.26)
            {
                interval = TimeInterval.SixtyMinutes;
            }
            else if (percentValue < 25.0)
            {
                interval = TimeInterval.ThirtyMinutes;
            }
            else if (percentValue < 37.5)
            {
                interval = TimeInterval.FifteenMinutes;
            }
            else if (percentValue < 50.1)
            {
                interval = TimeInterval.FiveMinutes;
            }
            else 
            {
                interval = TimeInterval.OneMinute;
            }

            // TimeScale runs opposite to the slider: a value of 180 gives 1, and 0 gives 181.
            Scheduler.TimeScale = (180.0 - e.NewValue) + 1;
            Scheduler.DesiredTimeInterval = interval;
            // Keeps the selected clip visible after the scale changes.
            Scheduler.ScrollIntoView(Scheduler.SelectedItem);
        }

        
        private void OnWrapAroundItemRightClicked(object sender, WrapAroundItemRightClickedArgs args)
        {
            // Only items whose content is a ClipViewModel open a context menu; other items are
            // ignored.
            ClipViewModel clip = args.ClickedItem.Content as ClipViewModel;

            if (clip != null)
            {
                clip.DisplayContextMenuCommand.Execute(null);
            }
        }

        private void ZoomAndScrollCurrentItemIntoView()
        {
            Scheduler.ScrollIntoView(Scheduler.SelectedItem);
        }

    }
}
