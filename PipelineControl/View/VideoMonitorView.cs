/*
 * Drives a video monitor panel from a VideoMonitorViewModel data context: an image, timecode digit
 * bitmaps, four indicators, transport buttons, a scrubber and a cue timecode field. The transport
 * buttons and the jog wheel all send their commands through the view model's
 * SendDeviceCommandCommand. The jog wheel is wired only once a view model is assigned. After a jog
 * step is sent, further steps are held back until an engine response callback arrives, and
 * rotation made in the meantime is added up. Dragging the image carries the DocumentModel as drag
 * data and shows a half-transparent copy of the image in a borderless window that follows the
 * cursor, which is closed when the drag returns or the button is released.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Interop;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for VideoMonitorView.xaml
    /// </summary>
    public partial class VideoMonitorView : UserControl
    {
        /// <summary>
        /// Gate for jog steps: cleared after each step is sent and set again by
        /// OnEngineResponseReceived. Shuttle commands use the same callback, so their responses
        /// also reopen it.
        /// </summary>
        private bool canSendStepCommand = true;
        /// <summary>
        /// Rotation collected while a step is waiting for its response, counted in frames at four
        /// degrees per frame, and kept as a fraction until the next send rounds it up.
        /// </summary>
        private double accumulatedDegrees = 0;
        /// <summary>
        /// Mouse position relative to Image at left button down, compared with later moves to tell
        /// a drag from a click.
        /// </summary>
        private Point initialDragPos;
        /// <summary>
        /// True from drag start until DoDragDrop returns or the button is released. It stops a
        /// second drag from starting and gates ghost window updates.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Floating drag preview; null whenever no drag preview is shown.
        /// </summary>
        private Window ghostWindow;

        public VideoMonitorView()
        {
            // Named elements such as Image and Cue only exist after this call, so every binding
            // below must follow it.
            InitializeComponent();

            // Disable dropping onto this view
            AllowDrop = false;

            // These bindings name no Source, so they resolve against whatever DataContext is later
            // assigned.
            Image.SetBinding(Image.SourceProperty, new Binding("ImageSource"));
            Image.SetBinding(Image.HeightProperty, new Binding("ImageSourceHeight") { Mode = BindingMode.OneWay });
            Image.SetBinding(Image.WidthProperty, new Binding("ImageSourceWidth") { Mode = BindingMode.OneWay });

            // Digits
            FrameDigit1.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.FrameDigit1"));
            FrameDigit2.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.FrameDigit2"));
            SecondDigit1.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.SecondDigit1"));
            SecondDigit2.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.SecondDigit2"));
            MinuteDigit1.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.MinuteDigit1"));
            MinuteDigit2.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.MinuteDigit2"));
            HourDigit1.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.HourDigit1"));
            HourDigit2.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.HourDigit2"));

            // Additional TimeCode Indicators
            Colon3.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.DropFrame"));
            Colon1.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.Separator"));
            Colon2.SetBinding(Image.SourceProperty, new Binding("DeckBitmaps.Separator"));

            // Each indicator binds its text, its foreground and its border background to the
            // matching numbered view model properties.
            Indicator1.SetBinding(TextBlock.TextProperty, new Binding("Indicator1Text"));
            Indicator1.SetBinding(TextBlock.ForegroundProperty, new Binding("Indicator1Color"));
            Indicator1Border.SetBinding(Border.BackgroundProperty, new Binding("Indicator1Border"));

            Indicator2.SetBinding(TextBlock.TextProperty, new Binding("Indicator2Text"));
            Indicator2.SetBinding(TextBlock.ForegroundProperty, new Binding("Indicator2Color"));
            Indicator2Border.SetBinding(Border.BackgroundProperty, new Binding("Indicator2Border"));

            Indicator3.SetBinding(TextBlock.TextProperty, new Binding("Indicator3Text"));
            Indicator3.SetBinding(TextBlock.ForegroundProperty, new Binding("Indicator3Color"));
            Indicator3Border.SetBinding(Border.BackgroundProperty, new Binding("Indicator3Border"));

            Indicator4.SetBinding(TextBlock.TextProperty, new Binding("Indicator4Text"));
            Indicator4.SetBinding(TextBlock.ForegroundProperty, new Binding("Indicator4Color"));
            Indicator4Border.SetBinding(Border.BackgroundProperty, new Binding("Indicator4Border"));

            // Transport Controls
            Stop.SetBinding(Button.CommandProperty, new Binding("SendDeviceCommandCommand"));
            // All five transport buttons share one command and differ only by a fixed args object.
            // That object is created once, reused on every click and carries no callback, unlike
            // the jog wheel commands.
            Stop.CommandParameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Stop);
            Play.SetBinding(Button.CommandProperty, new Binding("SendDeviceCommandCommand"));
            Play.CommandParameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Play);
            Pause.SetBinding(Button.CommandProperty, new Binding("SendDeviceCommandCommand"));
            Pause.CommandParameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Pause);
            // Pause and the scrubber are shown only while IsClipBeingReviewed is true; the
            // converter maps false to Collapsed.
            Pause.SetBinding(Button.VisibilityProperty, new Binding("IsClipBeingReviewed") { Converter = new BooleanToVisibilityConverter() });
            Rewind.SetBinding(Button.CommandProperty, new Binding("SendDeviceCommandCommand"));
            Rewind.CommandParameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Rewind);
            FastForward.SetBinding(Button.CommandProperty, new Binding("SendDeviceCommandCommand"));
            FastForward.CommandParameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.FastForward);

            // Bound without a converter, so CueVisiblity must itself supply a Visibility value.
            CueGroup.SetBinding(VisibilityProperty, new Binding("CueVisiblity"));

            Scrubber.SetBinding(Slider.VisibilityProperty, new Binding("IsClipBeingReviewed") { Converter = new BooleanToVisibilityConverter() });
            // Slider.Value binds two-way by default, so moving the scrubber writes back into
            // DocumentModel.Scrubber.
            Scrubber.SetBinding(Slider.ValueProperty, new Binding("DocumentModel.Scrubber"));

            // Add To Video Wall
            AddToVideoWall.SetBinding(MenuItem.CommandProperty, new Binding("AddToVideoWallCommand"));
            
            // Cue Area
            CueCommand.Click += OnCueCommandClick;
            // Cue has no binding. Its value is copied by hand to and from
            // DocumentModel.CueTimeCode in the cue handlers and in the data context handler.
            Cue.ToolTip = Properties.Resources.MarkInToolTip;
            GoCueCommand.SetBinding(Button.CommandProperty, new Binding("CueDeviceToCueCommand"));
            GoCueCommand.ToolTip = Properties.Resources.CueDeviceToStartTimeToolTip;
            Cue.ValueChanged += new EventHandler<TimeCodeChangedArgs>(Cue_ValueChanged);

            // Cue initialization and jog wheel wiring wait for this handler because they need the
            // view model.
            DataContextChanged += VideoMonitorView_DataContextChanged;

            // Support drag/drop of images
            Image.PreviewMouseLeftButtonDown += OnImagePreviewMouseLeftButtonDown;
            Image.PreviewMouseMove += OnImagePreviewMouseMove;
            Image.PreviewQueryContinueDrag += OnImagePreviewQueryContinueDrag;
            Image.PreviewMouseLeftButtonUp += OnImagePreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Wire up change in cue.
        /// </summary>
        void Cue_ValueChanged(object sender, TimeCodeChangedArgs e)
        {
            // The edited cue is written into the document model; nothing happens if the data
            // context is not a VideoMonitorViewModel.
            VideoMonitorViewModel vmvm = DataContext as VideoMonitorViewModel;
            if (null != vmvm)
            {
                vmvm.DocumentModel.CueTimeCode = Cue.Value;
            }
        }

        /// <summary>
        /// Wire up sending mark in command.
        /// </summary>
        void OnCueCommandClick(object sender, RoutedEventArgs e)
        {
            VideoMonitorViewModel vmvm = DataContext as VideoMonitorViewModel;
            if (null != vmvm)
            {
                // The command runs first; the cue timecode it leaves in the document model is then
                // copied into Cue so the field shows the new mark-in point.
                vmvm.CueCommand.Execute(null);
                Cue.Value = vmvm.DocumentModel.CueTimeCode;
            }
        }

        private void JogWheel_ShuttleEnded(object sender, RoutedEventArgs e)
        {
            // When shuttling ends, a shuttle speed of 0.0 is sent, and the response callback
            // reopens the step gate.
            var args = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Shuttle, 0.0);
            args.Callback = OnEngineResponseReceived;

            var vmvm = DataContext as VideoMonitorViewModel;
            vmvm.SendDeviceCommandCommand.Execute(args);
        }

        void JogWheel_Shuttled(object sender, ShuttleEventArgs args)
        {
            // The wheel's shuttle speed is forwarded unchanged; the response also sets
            // canSendStepCommand back to true.
            var parameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.Shuttle, args.ShuttleSpeed);
            parameter.Callback = OnEngineResponseReceived;

            var vmvm = DataContext as VideoMonitorViewModel;
            vmvm.SendDeviceCommandCommand.Execute(parameter);
        }

        #region Drag and Drop

        /// <summary>
        /// Handle left button down on the image.
        /// </summary>
        private void OnImagePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //// Save the location the mouse it at when the left button goes down so we can check if the image should be draggged or not
            //// we want to drag only if the user drags an image, not if they click
            initialDragPos = e.GetPosition(Image);
        }

        /// <summary>
        /// Handle mouse move over view.  If needed, start a drag.
        /// </summary>
        private void OnImagePreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag can only begin while the left button is held and no drag is already running.
            if (e.LeftButton == MouseButtonState.Pressed && !isDragging)
            {
                Point position = e.GetPosition(Image);

                //// On move over the image, if the left mouse button is down (means the user clicked on the image), and if drag has not already been started
                //// check to see if the mouse position has moved beyond the minimum distance required for drag.  If so, time to start a drag.
                if ((Math.Abs(position.X - initialDragPos.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - initialDragPos.Y) >= SystemParameters.MinimumVerticalDragDistance))
                {
                    // drag time!
                    VideoMonitorViewModel videoMonitorViewModel = DataContext as VideoMonitorViewModel;
                    if (null != videoMonitorViewModel)
                    {
                        // Set before DoDragDrop so that QueryContinueDrag builds the ghost window
                        // and further moves during the drag do not start another one.
                        isDragging = true;

                        // The payload is stored under the DocumentModel type, so drop targets must
                        // ask for that type to get it.
                        DataObject dataObject = new DataObject(typeof(DocumentModel), videoMonitorViewModel.DocumentModel);
                        // DoDragDrop blocks until the drop completes or is cancelled; only Move is
                        // offered.
                        DragDrop.DoDragDrop(Image, dataObject, DragDropEffects.Move);

                        // Runs after the drag ends by either route. CleanupGhostWindow does
                        // nothing if the button-up handler already closed the window.
                        CleanupGhostWindow();
                        isDragging = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handle the case of an "actual" drag operation
        /// </summary>
        private void OnImagePreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // QueryContinueDrag fires repeatedly during a drag: the first call creates the ghost
            // window and every call moves it to the cursor.
            if (isDragging)
            {
                // drag currently in progress
                if (null == ghostWindow)
                {
                    SetupGhostWindow();
                }

                MoveGhostWindow();
            }
        }

        /// <summary>
        /// Handle drag termination internal to this UI.
        /// </summary>
        private void OnImagePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                // A release seen by the image while dragging also tears down the preview.
                // Repeating this after DoDragDrop returns has no effect because the window is
                // already null.
                CleanupGhostWindow();
                isDragging = false;
            }
        }
        #endregion

        void VideoMonitorView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VideoMonitorViewModel vmvm = DataContext as VideoMonitorViewModel;
            if (null != vmvm)
            {
                // Each newly assigned view model seeds the cue field from its document model.
                Cue.Value = vmvm.DocumentModel.CueTimeCode;

                // Jog Wheel
                JogWheel.SetBinding(VisibilityProperty, new Binding("JogWheelVisiblity"));
                JogMode.SetBinding(VisibilityProperty, new Binding("JogWheelVisiblity"));
                // Removing each handler before adding it keeps exactly one subscription, however
                // many times the data context changes.
                JogWheel.Rotated -= OnJogWheelRotated;
                JogWheel.Rotated += OnJogWheelRotated;
                JogWheel.Shuttled -= JogWheel_Shuttled;
                JogWheel.Shuttled += JogWheel_Shuttled;
                JogWheel.ShuttleEnded -= JogWheel_ShuttleEnded;
                JogWheel.ShuttleEnded += JogWheel_ShuttleEnded;
                JogMode.SetBinding(VisibilityProperty, new Binding("JogWheelVisiblity"));

                // The jog wheel mode follows the jog mode checkbox
                Binding binding = new Binding("IsChecked")
                {
                    Source = JogMode,
                    Converter = new IsCheckedToJogModeConverter()
                };

                // Binding the wheel's mode to the checkbox lets the checkbox switch the wheel
                // between Jog and Shuttle without further code.
                JogWheel.SetBinding(JogWheel.ModeProperty, binding);

                // Setting a local value here replaces the binding set in the constructor with this
                // view model's command.
                AddToVideoWall.Command = vmvm.AddToVideoWallCommand;
            }
        }

        private void OnJogWheelRotated(object sender, RotatedEventArgs args)
        {
            // While waiting for the engine to respond, add up degrees instead of sending
            if (canSendStepCommand)
            {
                // Clockwise rotation steps forward; any other direction steps backward.
                StepDirection direction = args.Direction == RotateDirection.Clockwise ? StepDirection.Forward : StepDirection.Backward;

                // round up the accumulated movement and add one step for this rotation
                int steps = (int)Math.Ceiling(accumulatedDegrees) + 1;
                // Example: if 10 degrees were turned while waiting, accumulatedDegrees is 2.5,
                // Ceiling gives 3, and adding 1 sends 4 frames.
                SendStepCommand(direction, steps);
                
                accumulatedDegrees = 0.0;

                // We will remain locked down until the player response
                canSendStepCommand = false;
            }
            else
            {
                // Example: turning 6 degrees adds 1.5 frames to the running total.
                accumulatedDegrees += args.DegreesRotated / 4.0;
            }
        }

        // Received when a command has been acknowledged by the engine
        private void OnEngineResponseReceived(DeviceMessage message)
        {
            // We are good to send the next step command once response is received
            canSendStepCommand = true;
        }

        enum StepDirection
        {
            Forward,
            Backward
        };

        /// <summary>
        /// Chooses StepForward or StepBackward with the given frame count and attaches the response
        /// callback that reopens the step gate.
        /// </summary>
        private void SendStepCommand(StepDirection direction, int framesToStep)
        {
            PlaybackEngineAndDeckCommandArgs parameter = null;
            if (direction == StepDirection.Forward)
            {
                parameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.StepForward, framesToStep);
            }
            else
            {
                parameter = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.StepBackward, framesToStep);
            }

            parameter.Callback = OnEngineResponseReceived;

            var vmvm = DataContext as VideoMonitorViewModel;
            vmvm.SendDeviceCommandCommand.Execute(parameter);
        }

        #region Ghost Window
        /// <summary>
        /// Set up the ghost window to move with the mouse during drag
        /// </summary>
        private void SetupGhostWindow()
        {
            if (null == ghostWindow)
            {
                ghostWindow = new Window();
                // The window takes the image's rendered size and paints it through a VisualBrush,
                // so it mirrors the live image content.
                ghostWindow.Width = Image.RenderSize.Width;
                ghostWindow.Height = Image.RenderSize.Height;
                ghostWindow.WindowStyle = WindowStyle.None;
                ghostWindow.Background = new VisualBrush(Image);
                // WPF only accepts AllowsTransparency with WindowStyle.None, set above, and it
                // must be set before Show.
                ghostWindow.AllowsTransparency = true;
                ghostWindow.ResizeMode = ResizeMode.NoResize;
                ghostWindow.Opacity = 0.5;

                // Positioned before Show so the window first appears next to the cursor, not at a
                // default place.
                MoveGhostWindow();
                ghostWindow.Show();
            }
        }

        /// <summary>
        /// Move ghost window
        /// </summary>
        private void MoveGhostWindow()
        {
            if (null != ghostWindow)
            {
                // Do this so it's not in the way for the future drop target details
                POINT pos;
                // The cursor is read through User32 because QueryContinueDragEventArgs carries no
                // mouse position.
                User32.GetCursorPos(out pos);

                ghostWindow.Left = pos.X + 10.0;
                ghostWindow.Top = pos.Y + 10.0;
            }
        }

        /// <summary>
        /// Close the ghost window after the drag
        /// </summary>
        private void CleanupGhostWindow()
        {
            if (null != ghostWindow)
            {
                ghostWindow.Close();
                // Cleared so that the next drag builds a new window.
                ghostWindow = null;
            }
        }
        #endregion

        #region Helper Classes

        /// <summary>
        /// One-way converter from the JogMode checkbox's IsChecked to the wheel's JogMode.
        /// </summary>
        private class IsCheckedToJogModeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Obratia.Soa.Application.Controls.JogMode mode = Obratia.Soa.Application.Controls.JogMode.Shuttle;
                // A null or false IsChecked both leave Shuttle; only true selects Jog.
                if (((bool?)value) == true)
                {
                    mode = Obratia.Soa.Application.Controls.JogMode.Jog;
                }

                return mode;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The binding only flows from the checkbox to the wheel, so converting back is not
                // supported.
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
