/*
 * Implements a templated rotary dial that turns mouse drags on its knob, or executions of the
 * Rotate command, into rotation of the dial and bubbling routed events. A private controller
 * chosen by Mode handles the mouse. It converts successive mouse positions into signed angle
 * changes through an interpreter, coerces the angle, rotates PART_Dial while counter-rotating
 * PART_DialKnob, and stores the result in CurrentAngle. Jog mode turns without limit and raises
 * Rotated. Shuttle mode clamps to ±MaxShuttleAngle, raises Shuttled with a speed, snaps back to
 * zero on release, then raises ShuttleEnded. Read-only points derived from the face size and
 * CurrentAngle let the template draw arcs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// PART_Dial and PART_DialKnob get their RenderTransform replaced by a RotateTransform in
    /// OnApplyTemplate; PART_DialFace supplies the size that Radius and TopMiddle are computed
    /// from.
    /// </summary>
    [TemplatePart(Name = "PART_Dial", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_DialFace", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_DialKnob", Type = typeof(UIElement))]
    public class JogWheel : Control
    {
        /// <summary>
        /// Added to half the face width in Radius and subtracted from the face top in TopMiddle, so
        /// the arcs and reference points sit just outside the face.
        /// </summary>
        private readonly double kludgeFactor = 2.0;
        /// <summary>
        /// Template parts stay null until OnApplyTemplate finds them; the controllers read them
        /// directly and skip rotation when the dial or knob is missing.
        /// </summary>
        private UIElement partDial = null;
        private UIElement partFace = null;
        private UIElement partKnob = null;
        /// <summary>
        /// The current mode controller, which owns the mouse subscriptions and the drag state; it
        /// is replaced on Mode changes, and is disposed and set to null on Unloaded.
        /// </summary>
        private JogWheelController controller;
        private static RoutedCommand rotateCommand = null;
        #region constructor, events
        static JogWheel()
        {
            // Makes the control pick up its default style keyed by its own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(JogWheel),
                new FrameworkPropertyMetadata(typeof(JogWheel)));

            rotateCommand = new RoutedCommand("Rotate", typeof(JogWheel));
            // The class binding routes every execution of Rotate on any JogWheel to
            // OnRotateCommand, so no instance needs its own binding.
            CommandManager.RegisterClassCommandBinding(typeof(JogWheel), new CommandBinding(rotateCommand, OnRotateCommand));
        }

        /// <summary>
        /// Starts in JogMode.
        /// </summary>
        public JogWheel()
            : base()
        {
            // The first controller is a JogController regardless of Mode, matching Mode's default
            // of Jog; a later Mode value replaces it through OnModePropertyChanged.
            this.controller = new JogController(this);
            this.controller.Interpreter = new CircularMotionInterpreter();

            RoutedEventHandler unloadedHandler = null;
            // The handler removes itself and disposes the controller, which detaches the mouse
            // handlers when the control leaves the tree.
            unloadedHandler = (object s, RoutedEventArgs e) =>
            {
                this.Unloaded -= unloadedHandler;
                controller.Dispose();
                this.controller = null;
            };
            this.Unloaded += unloadedHandler;
            this.Loaded += (object s, RoutedEventArgs e) =>
            {
                // Removing before adding keeps exactly one Unloaded subscription across repeated
                // Loaded events.
                this.Unloaded -= unloadedHandler;
                this.Unloaded += unloadedHandler;
                // After an unload the controller is null, so it is rebuilt for the current Mode,
                // and the new controller's constructor returns the dial to angle 0.
                if (this.controller == null)
                {
                    this.controller = this.Mode == JogMode.Shuttle ? (JogWheelController)new ShuttleController(this) : new JogController(this);
                    this.controller.Interpreter = new CircularMotionInterpreter();
                }
            };
        }

        /// <summary>
        /// Raised when the jog wheel is rotated in JogMode.
        /// </summary>
        public event RotatedRoutedEventHandler Rotated
        {
            add { AddHandler(RotatedEvent, value); }
            remove { RemoveHandler(RotatedEvent, value); }
        }

        /// <summary>
        /// Raised when the jog wheel is rotated in JogMode.
        /// </summary>
        public static readonly RoutedEvent RotatedEvent =
            EventManager.RegisterRoutedEvent("Rotated", RoutingStrategy.Bubble,
                                             typeof(RotatedRoutedEventHandler),
                                             typeof(JogWheel));

        /// <summary>
        /// Raised when the jog wheel is rotated in ShuttleMode.
        /// </summary>
        public event ShuttledRoutedEventHandler Shuttled
        {
            add { AddHandler(ShuttledEvent, value); }
            remove { RemoveHandler(ShuttledEvent, value); }
        }

        /// <summary>
        /// Raised when the jog wheel is rotated in ShuttleMode.
        /// </summary>
        public static readonly RoutedEvent ShuttledEvent =
            EventManager.RegisterRoutedEvent("Shuttled", RoutingStrategy.Bubble,
                                             typeof(ShuttledRoutedEventHandler),
                                             typeof(JogWheel));

        /// <summary>
        /// Raised when the thumb has been released and the dial has snapped back to it's default angle, effectively killing shuttle mode.
        /// </summary>
        public event RoutedEventHandler ShuttleEnded
        {
            add { AddHandler(ShuttleEndedEvent, value); }
            remove { RemoveHandler(ShuttleEndedEvent, value); }
        }

        /// <summary>
        /// Raised when the thumb has been released and the dial has snapped back to it's default angle, effectively killing shuttle mode.
        /// </summary>
        public static readonly RoutedEvent ShuttleEndedEvent =
            EventManager.RegisterRoutedEvent("ShuttleEnded", RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler),
                                             typeof(JogWheel));
        #endregion

        #region properties for public consumers
        /// <summary>
        /// The maximum speed when the wheel has been rotated 135 degrees. Can't be negative value.
        /// </summary>
        public double MaxShuttleSpeed
        {
            get { return (double)GetValue(MaxShuttleSpeedProperty); }
            set { SetValue(MaxShuttleSpeedProperty, value); }
        }

        /// <summary>
        /// Property must be set to change between JogMode and ShuttleMode.
        /// </summary>
        public JogMode Mode
        {
            get { return (JogMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Causes the control's RenderTransform's angle to be changed by a given degree value and consequently
        /// fires one of the control's event properties (RotatedEvent or ShuttledEvent).
        /// </summary>
        public static RoutedCommand Rotate
        {
            get { return rotateCommand; }
        }
        #endregion

        #region properties for custom control itself
        /// <summary>
        /// Determines how far you can turn the dial in terms of degrees. Valid values are 0 - 135 degrees.
        /// </summary>
        public double MaxShuttleAngle
        {
            get { return (double)GetValue(MaxShuttleAngleProperty); }
            set { SetValue(MaxShuttleAngleProperty, value); }
        }

        /// <summary>
        /// Read-only. Helps to determine the point to begin drawing the maximum shuttle speed indicator arc.
        /// </summary>
        public Point ArcMaxStart
        {
            get { return (Point)GetValue(ArcMaxStartProperty); }
            private set { SetValue(ArcMaxStartPropertyKey, value); }
        }

        /// <summary>
        /// Read-only. Helps to determine the point to end drawing the maximum shuttle speed indicator arc.
        /// </summary>
        public Point ArcMaxEnd
        {
            get { return (Point)GetValue(ArcMaxEndProperty); }
            private set { SetValue(ArcMaxEndPropertyKey, value); }
        }

        /// <summary>
        /// Read-only. Helps to determine how large a radius to draw the maximum shuttle speed indicator arc.
        /// </summary>
        public Size ArcMaxSize
        {
            get { return (Size)GetValue(ArcMaxSizeProperty); }
            private set { SetValue(ArcMaxSizePropertyKey, value); }
        }

        /// <summary>
        /// Read-only. The x of the middle of the wheel and y of the top of the wheel.
        /// </summary>
        public Point TopMiddle
        {
            get { return (Point)GetValue(TopMiddleProperty); }
            private set { SetValue(TopMiddlePropertyKey, value); }
        }

        /// <summary>
        /// Read-only.
        /// </summary>
        public Point ShuttlePosition
        {
            get { return (Point)GetValue(ShuttlePositionProperty); }
            private set { SetValue(ShuttlePositionPropertyKey, value); }
        }

        /// <summary>
        /// Read-only.
        /// </summary>
        public Point RevShuttlePosition
        {
            get { return (Point)GetValue(RevShuttlePositionProperty); }
            private set { SetValue(RevShuttlePositionPropertyKey, value); }
        }

        /// <summary>
        /// The angle in degrees applied to the dial's RotateTransform, positive clockwise; in jog
        /// mode it is unbounded and can pass 360 over several turns, while in shuttle mode it is
        /// clamped at ±MaxShuttleAngle in the direction of motion.
        /// </summary>
        public double CurrentAngle
        {
            get { return (double)GetValue(CurrentAngleProperty); }
            private set { SetValue(CurrentAnglePropertyKey, value); }
        }

        /// <summary>
        /// Only valid when in ShuttleMode. Holds the speed, as a share of the MaxShuttleSpeed, indicated by the angle
        /// the wheel is currently rotated.
        /// </summary>
        public string ShuttleSpeed
        {
            get { return (string)GetValue(ShuttleSpeedProperty); }
            private set { SetValue(ShuttleSpeedPropertyKey, value); }
        }
        #endregion

        /// <summary>
        /// Changing Mode disposes the current controller and creates the matching one, which resets
        /// the dial to zero.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(JogMode),
                typeof(JogWheel), new PropertyMetadata(JogMode.Jog, OnModePropertyChanged));

        /// <summary>
        /// Default 135; coercion maps negative values to 45 and values above 135 to 135, so the
        /// stored value always lies between 0 and 135.
        /// </summary>
        public static readonly DependencyProperty MaxShuttleAngleProperty =
            DependencyProperty.Register("MaxShuttleAngle", typeof(double),
                typeof(JogWheel), new PropertyMetadata(135.0, null, OnCoerceMaxShuttleAngleProperty));

        private static readonly DependencyPropertyKey ArcMaxStartPropertyKey =
            DependencyProperty.RegisterReadOnly("ArcMaxStart", typeof(Point),
                typeof(JogWheel), new PropertyMetadata(new Point(0.0, 0.0)));
        public static readonly DependencyProperty ArcMaxStartProperty = ArcMaxStartPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey ArcMaxEndPropertyKey =
            DependencyProperty.RegisterReadOnly("ArcMaxEnd", typeof(Point),
                typeof(JogWheel), new PropertyMetadata(new Point(0.0, 0.0)));
        public static readonly DependencyProperty ArcMaxEndProperty = ArcMaxEndPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey ArcMaxSizePropertyKey =
            DependencyProperty.RegisterReadOnly("ArcMaxSize", typeof(Size),
                typeof(JogWheel), new PropertyMetadata(new Size(0.0, 0.0)));
        public static readonly DependencyProperty ArcMaxSizeProperty = ArcMaxSizePropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey TopMiddlePropertyKey =
            DependencyProperty.RegisterReadOnly("TopMiddle", typeof(Point),
                typeof(JogWheel), null);
        public static readonly DependencyProperty TopMiddleProperty = TopMiddlePropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey ShuttlePositionPropertyKey =
            DependencyProperty.RegisterReadOnly("ShuttlePosition", typeof(Point),
                typeof(JogWheel), null);
        public static readonly DependencyProperty ShuttlePositionProperty = ShuttlePositionPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey RevShuttlePositionPropertyKey =
            DependencyProperty.RegisterReadOnly("RevShuttlePosition", typeof(Point),
                typeof(JogWheel), null);
        public static readonly DependencyProperty RevShuttlePositionProperty = RevShuttlePositionPropertyKey.DependencyProperty;

        /// <summary>
        /// Each change of value recomputes ShuttlePosition and RevShuttlePosition.
        /// </summary>
        private static readonly DependencyPropertyKey CurrentAnglePropertyKey =
            DependencyProperty.RegisterReadOnly("CurrentAngleProperty", typeof(double),
                typeof(JogWheel), new PropertyMetadata(0.0, OnCurrentAnglePropertyChanged));
        public static readonly DependencyProperty CurrentAngleProperty = CurrentAnglePropertyKey.DependencyProperty;

        /// <summary>
        /// Stored as text with one decimal place; the shuttle controller writes it, and every reset
        /// sets it back to "0.0".
        /// </summary>
        private static readonly DependencyPropertyKey ShuttleSpeedPropertyKey =
            DependencyProperty.RegisterReadOnly("ShuttleSpeed", typeof(string),
                typeof(JogWheel), new PropertyMetadata("0.0"));
        public static readonly DependencyProperty ShuttleSpeedProperty = ShuttleSpeedPropertyKey.DependencyProperty;

        /// <summary>
        /// Default 3.0; a negative value is coerced back to that default rather than to zero.
        /// </summary>
        public static readonly DependencyProperty MaxShuttleSpeedProperty =
            DependencyProperty.Register("MaxShuttleSpeed", typeof(double), typeof(JogWheel),
                new PropertyMetadata(3.0, null, OnCoerceMaxShuttleSpeedProperty));

        /// <summary>
        /// Reads the face's rendered width, so it requires PART_DialFace to be present and
        /// measured; for example, a face 200 wide gives 102.
        /// </summary>
        private double Radius
        {
            get { return (partFace.RenderSize.Width / 2) + kludgeFactor; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.partDial = this.GetTemplateChild("PART_Dial") as UIElement;
            if (partDial != null)
            {
                // Replacing the transform gives the controllers and OnRenderSizeChanged a
                // RotateTransform they can cast to and adjust.
                partDial.RenderTransform = new RotateTransform();
            }

            this.partFace = this.GetTemplateChild("PART_DialFace") as UIElement;
            this.partKnob = this.GetTemplateChild("PART_DialKnob") as UIElement;
            if (partKnob != null)
            {
                partKnob.RenderTransform = new RotateTransform();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (partDial != null)
            {
                RotateTransform rot = partDial.RenderTransform as RotateTransform;
                // Both center coordinates use the width, so the dial rotates about the center of a
                // square control.
                rot.CenterX = this.ActualWidth / 2;
                rot.CenterY = this.ActualWidth / 2;
            }

            if (partKnob != null)
            {
                RotateTransform rot = partKnob.RenderTransform as RotateTransform;
                // The knob turns about its own center, again taken from its width for both axes.
                rot.CenterX = partKnob.RenderSize.Width / 2;
                rot.CenterY = partKnob.RenderSize.Width / 2;
            }

            // The arc geometry is updated first; UpdateShuttlePositions runs last because it falls
            // back to the TopMiddle value just computed.
            UpdateArcEndPoints();
            UpdateArcSize();
            UpdateTopMiddle();
            UpdateShuttlePositions();
        }

        private static void OnModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            JogWheel jw = obj as JogWheel;
            if (jw != null)
            {
                jw.OnModePropertyChanged((JogMode)args.NewValue);
            }
        }

        private static object OnCoerceMaxShuttleSpeedProperty(DependencyObject obj, object baseValue)
        {
            double shuttleSpeed = (double)baseValue;
            if (shuttleSpeed < 0)
            {
                shuttleSpeed = (double)JogWheel.MaxShuttleSpeedProperty.DefaultMetadata.DefaultValue;
            }

            return shuttleSpeed;
        }

        private static object OnCoerceMaxShuttleAngleProperty(DependencyObject obj, object baseValue)
        {
            double shuttleAngle = (double)baseValue;
            if (obj is JogWheel)
            {
                if (shuttleAngle < 0)
                {
                    // Example: -10 becomes 45 and 200 becomes 135.
                    shuttleAngle = 45.0;
                }
                else if (shuttleAngle > 135)
                {
                    shuttleAngle = 135.0;
                }
            }

            return shuttleAngle;
        }

        private static void OnCurrentAnglePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            JogWheel jw = obj as JogWheel;
            if (jw != null)
            {
                jw.UpdateShuttlePositions();
            }
        }

        private static double DegreesToRadians(double degrees)
        {
            return Math.PI * degrees / 180;
        }

        /// <summary>
        /// Converts a dial angle, measured clockwise from the top, to a standard math angle
        /// measured counterclockwise from the positive x axis: 0 gives 90, 90 gives 0, and 135
        /// gives -45.
        /// </summary>
        private static double AngleToStandard(double degrees)
        {
            double standardAngle = 90.0;
            if (degrees > 0 || degrees < 0)
            {
                standardAngle = 90.0 - degrees;
            }
            else
            {
                standardAngle = 90.0;
            }

            return standardAngle;
        }

        private static void OnRotateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            JogWheel jogWheel = sender as JogWheel;
            if (jogWheel != null)
            {
                // The command parameter must be a boxed double; the unboxing cast throws for any
                // other type, including a numeric string.
                double degrees = (double)e.Parameter;
                jogWheel.RotateDial(degrees);
            }
        }

        private void RotateDial(double degreesToRotate)
        {
            // Command rotation is relative to CurrentAngle and is ignored during a mouse drag, so
            // it cannot interleave with one. It uses the same coercion and events as dragging, but
            // in shuttle mode nothing snaps it back, because resetting happens only on mouse
            // release.
            if (!controller.MouseIsRotatingJogWheel)
            {
                controller.RotateDialTo(this.CurrentAngle + degreesToRotate);
            }
        }

        /// <summary>
        /// Disposing first detaches the old controller's mouse handlers before the new one
        /// subscribes; the new controller's constructor resets the dial to zero and clears
        /// ShuttleSpeed.
        /// </summary>
        private void OnModePropertyChanged(JogMode mode)
        {
            if (this.controller != null)
            {
                this.controller.Dispose();
            }
            this.controller = null;
            JogWheelController nextController = null;
            switch (mode)
            {
                case JogMode.Jog: nextController = new JogController(this); break;
                case JogMode.Shuttle: nextController = new ShuttleController(this); break;
            }
            
            this.controller = nextController;
            this.controller.Interpreter = new CircularMotionInterpreter();
        }

        private void UpdateArcEndPoints()
        {
            // The arc runs from -MaxShuttleAngle to +MaxShuttleAngle; with the default 135 and
            // radius R, these are (R - 0.707R, R + 0.707R) and (R + 0.707R, R + 0.707R), the lower
            // left and lower right of the circle.
            this.ArcMaxStart = AngleToPosition(0.0 - this.MaxShuttleAngle);
            this.ArcMaxEnd = AngleToPosition(this.MaxShuttleAngle);
        }

        private void UpdateArcSize()
        {
            // Both radii equal Radius, giving a circular arc.
            this.ArcMaxSize = new Size(this.Radius, this.Radius);
        }

        private void UpdateTopMiddle()
        {
            // The face's top-left corner in this control's coordinates gives the y; subtracting
            // kludgeFactor places the point just above the face.
            Point topMiddle = partFace.TranslatePoint(new Point(0, 0), this);
            this.TopMiddle = new Point(this.RenderSize.Width / 2, topMiddle.Y - kludgeFactor);
        }

        private void UpdateShuttlePositions()
        {
            // Both positions start at TopMiddle, and only the one on the side the dial is turned
            // follows the angle, so at 0 both sit at the top; at 30 degrees, ShuttlePosition moves
            // to AngleToPosition(30) while RevShuttlePosition stays at the top.
            Point shuttlePos = this.TopMiddle;
            Point revShuttlePos = this.TopMiddle;
            if (this.CurrentAngle > 0.0)
            {
                shuttlePos = AngleToPosition(this.CurrentAngle);
            }
            else if (this.CurrentAngle < 0.0)
            {
                revShuttlePos = AngleToPosition(this.CurrentAngle);
            }

            this.ShuttlePosition = shuttlePos;
            this.RevShuttlePosition = revShuttlePos;
        }

        /// <summary>
        /// Maps a dial angle to a point on a circle of radius Radius centred at (Radius, Radius);
        /// the sine term is subtracted because y grows downward. Example with Radius 100: 0 degrees
        /// gives (100, 0) and 90 gives (200, 100).
        /// </summary>
        private Point AngleToPosition(double degrees) 
        {
            double standardAngle = AngleToStandard(degrees);
            Point c = new Point(Radius, Radius);
            double x = Radius * Math.Cos(DegreesToRadians(standardAngle));
            double y = Radius * Math.Sin(DegreesToRadians(standardAngle));
            return new Point(c.X + x, c.Y - y);
        }

        /// <summary>
        /// Turns two successive mouse positions, relative to the wheel center with y upward, into a
        /// signed angle change in degrees.
        /// </summary>
        private abstract class MouseInterpreter
        {
            public abstract double CalculateRawAngleChange(Point newPos, Point oldPos);
        }

        private class CircularMotionInterpreter : MouseInterpreter
        {
            public override double CalculateRawAngleChange(Point newPos, Point oldPos)
            {
                Vector newP = MakeUnitVector(newPos);
                Vector oldP = MakeUnitVector(oldPos);
                // Vector.AngleBetween returns the signed angle from the new direction to the old
                // one, between -180 and 180; with y upward, moving from old (0, 1) to new (1, 0)
                // yields +90, so a clockwise drag is positive, like RotateTransform.
                double rawAngle = Vector.AngleBetween(newP, oldP);
                return rawAngle;
            }

            /// <summary>
            /// Only the direction matters, so the distance of the pointer from the center does not
            /// change the result.
            /// </summary>
            private Vector MakeUnitVector(Point currPos)
            {
                Vector theVector = new Vector(currPos.X, currPos.Y);
                theVector.Normalize();
                return theVector;
            }
        }

        /// <summary>
        /// Base class for the mode controllers. It subscribes to the wheel's left-button and move
        /// events, tracks a drag on the knob and sends every new angle through RotateDialTo;
        /// clamping, event raising and release behaviour are left to subclasses.
        /// </summary>
        private abstract class JogWheelController : IDisposable
        {
            private JogWheel jogWheel;
            private bool disposed;
            private MouseInterpreter interpreter;
            /// <summary>
            /// True from a captured left press on the knob until the matching release; RotateDial
            /// checks it through MouseIsRotatingJogWheel.
            /// </summary>
            private bool rotateModeOn = false;
            /// <summary>
            /// The previous mouse position in center-based, y-up coordinates, used as the old point
            /// for each move.
            /// </summary>
            private Point previousPosition = new Point(0, 0);
            /// <summary>
            /// The angle at which Rotated or Shuttled was last raised; ResetDial sets it back to 0.
            /// </summary>
            private double lastReportedAngle = 0.0;

            public JogWheelController(JogWheel jogWheel)
            {
                if (jogWheel == null)
                {
                    throw new ArgumentNullException("jogWheel");
                }
                
                this.jogWheel = jogWheel;
                this.jogWheel.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
                this.jogWheel.MouseMove += this.OnMouseMove;
                this.jogWheel.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
                // Every new controller starts from angle 0 with ShuttleSpeed "0.0".
                this.ResetDial();
            }

            public MouseInterpreter Interpreter
            {
                protected get { return interpreter; }
                set
                {
                    // Null and the current value are ignored, so the interpreter can be replaced
                    // but not cleared; it must be set before the first drag, because OnMouseMove
                    // calls it unconditionally.
                    if (this.interpreter != value && value != null)
                    {
                        this.interpreter = value;
                    }
                }
            }

            public bool MouseIsRotatingJogWheel
            {
                get { return this.rotateModeOn; }
            }

            protected JogWheel JogWheel
            {
                get { return jogWheel; }
            }

            protected virtual bool ResetDialWhenDoneRotating
            {
                get { return false; }
            }

            public void RotateDialTo(double newAbsAngle)
            {
                // Coercion happens before anything is rotated, so the dial, the event and
                // CurrentAngle all use the clamped angle.
                newAbsAngle = CoerceDialAngle(newAbsAngle, this.JogWheel.CurrentAngle);
                this.RotatePartDial(newAbsAngle);
                // The check compares against the angle last reported, so small steady moves
                // add up until they pass 1 degree and then raise Rotated or Shuttled.
                if (Math.Abs(this.lastReportedAngle - newAbsAngle) > 1)
                {
                    // The raise methods take the old angle from their second argument, and jog
                    // direction and size come from the difference.
                    this.RaiseDialRotatedEvent(newAbsAngle, this.lastReportedAngle);
                    this.lastReportedAngle = newAbsAngle;
                }

                // CurrentAngle is set after the event is raised, so handlers reading it during the
                // event still see the previous angle; when the value changes, the shuttle
                // positions are refreshed.
                this.JogWheel.CurrentAngle = newAbsAngle;
            }

            protected abstract double CoerceDialAngle(double pendingDialAngle, double oldDialAngle);

            /// <summary>
            /// newDialAngle is the coerced angle; oldDialAngle is the angle last reported, not
            /// necessarily the previous CurrentAngle.
            /// </summary>
            protected abstract void RaiseDialRotatedEvent(double newDialAngle, double oldDialAngle);

            protected abstract void RaiseRotationFinishedEvent();

            protected virtual void Dispose(bool disposing)
            {
                // The disposed flag makes repeated calls do nothing; detaching the three handlers
                // stops this controller from reacting to the wheel's mouse events.
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        if (this.jogWheel != null)
                        {
                            this.jogWheel.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
                            this.jogWheel.MouseMove -= this.OnMouseMove;
                            this.jogWheel.MouseLeftButtonUp -= this.OnMouseLeftButtonUp;
                            this.jogWheel = null;
                        }
                    }

                    this.disposed = true;
                }
            }

            private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                // A drag starts only on a press where the element directly under the pointer is
                // the knob itself; presses elsewhere on the wheel are left unhandled here.
                if (e.ButtonState == MouseButtonState.Pressed &&
                    this.JogWheel.partKnob != null && Mouse.DirectlyOver == this.JogWheel.partKnob)
                {

                    // Capturing keeps move and release events coming to the wheel even when the
                    // pointer leaves it during the drag.
                    bool capturedMouse = this.JogWheel.CaptureMouse();
                    if (capturedMouse && e.ButtonState == MouseButtonState.Pressed)
                    {
                        this.rotateModeOn = true;
                        // Seeding the previous position at press time makes the first move measure
                        // only the motion since the press.
                        this.previousPosition = GetCartesianPosition();
                        e.Handled = true;
                    }
                }
            }

            private void OnMouseMove(object sender, MouseEventArgs e)
            {
                if (this.rotateModeOn)
                {
                    Point mousePoint = GetCartesianPosition();
                    double rawAngleChange = this.Interpreter.CalculateRawAngleChange(mousePoint, this.previousPosition);
                    // Example: with CurrentAngle 10 and a clockwise move of 3 degrees around the
                    // center, the pending angle is 13 before coercion.
                    double pendingDialAngle = this.JogWheel.CurrentAngle + rawAngleChange;
                    this.RotateDialTo(pendingDialAngle);
                    // Stored after rotating, so each move measures the angle from the last
                    // position, not from the press.
                    this.previousPosition = mousePoint;
                }
            }

            private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                // A release is handled only while a drag is active and the wheel still holds
                // capture.
                if (this.rotateModeOn && Mouse.Captured == this.JogWheel)
                {
                    this.JogWheel.ReleaseMouseCapture();
                    this.rotateModeOn = false;
                    e.Handled = true;
                    // In shuttle mode the dial snaps back to 0 before ShuttleEnded is raised, so
                    // handlers see CurrentAngle 0 and ShuttleSpeed "0.0"; the reset itself raises
                    // no Shuttled event.
                    if (this.ResetDialWhenDoneRotating)
                    {
                        this.ResetDial();
                    }

                    this.RaiseRotationFinishedEvent();
                }
            }

            private Point GetCartesianPosition()
            {
                Point relativeToJogWheel = Mouse.GetPosition(this.JogWheel);
                double radius = this.JogWheel.ActualWidth / 2;
                // Moves the origin to the wheel center, using half the width for both axes, and
                // flips y to point up; for example, width 200 and a mouse at (150, 50) give (50,
                // 50), up and to the right.
                Point cartesianPos = new Point(relativeToJogWheel.X - radius, radius - relativeToJogWheel.Y);

                return cartesianPos;
            }

            private void RotatePartDial(double angleTo)
            {
                if (this.JogWheel.partDial != null)
                {
                    RotateTransform rotDial = this.JogWheel.partDial.RenderTransform as RotateTransform;
                    rotDial.Angle = angleTo;
                    this.JogWheel.partDial.InvalidateProperty(UIElement.RenderTransformProperty);
                    // The knob is counter-rotated after the dial so it keeps its own orientation
                    // while being carried around.
                    ReorientKnob(angleTo);
                }
            }

            private void ReorientKnob(double rotateBackFrom)
            {
                if (this.JogWheel.partKnob != null)
                {
                    RotateTransform rotKnob = this.JogWheel.partKnob.RenderTransform as RotateTransform;
                    // Rotating by the negated angle cancels the dial's rotation for the knob; for
                    // example, dial 30 gives knob -30.
                    rotKnob.Angle = -1 * rotateBackFrom;
                    this.JogWheel.partKnob.RenderTransform.InvalidateProperty(UIElement.RenderTransformProperty);
                    this.JogWheel.partKnob.TranslatePoint(
                        new Point(this.JogWheel.partKnob.RenderSize.Width / 2, this.JogWheel.partKnob.RenderSize.Height / 2), this.JogWheel);
                }
            }

            /// <summary>
            /// Clears the dial angle, the report baseline and the speed text together, so the next
            /// event measures from zero.
            /// </summary>
            private void ResetDial()
            {
                this.RotatePartDial(0.0);
                this.JogWheel.CurrentAngle = 0.0;
                this.lastReportedAngle = 0.0;
                this.JogWheel.ShuttleSpeed = "0.0";
            }

            #region IDisposable Members
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
            #endregion
        }

        /// <summary>
        /// Jog mode: angles are not limited, each report gives the direction and size of the
        /// change, and releasing raises nothing.
        /// </summary>
        private class JogController : JogWheelController
        {
            public JogController(JogWheel jogWheel)
                : base(jogWheel)
            {
            }

            protected override double CoerceDialAngle(double pendingDialAngle, double oldDialAngle)
            {
                return pendingDialAngle;
            }

            protected override void RaiseDialRotatedEvent(double newDialAngle, double oldDialAngle)
            {
                // Example: last reported 10 and new 11.5 give Clockwise with 1.5; last reported 10
                // and new 8 give Counterclockwise with 2.
                double dialChange = (newDialAngle - oldDialAngle);
                RotateDirection direction = dialChange > 0 ? RotateDirection.Clockwise : RotateDirection.Counterclockwise;
                double absDegreesChange = Math.Abs(dialChange);
                this.JogWheel.RaiseEvent(new RotatedEventArgs(direction, absDegreesChange));
            }

            protected override void RaiseRotationFinishedEvent()
            {
            }
        }

        /// <summary>
        /// Shuttle mode: angles are clamped to ±MaxShuttleAngle, each report turns the angle into a
        /// signed speed, and release snaps the dial back and raises ShuttleEnded.
        /// </summary>
        private class ShuttleController : JogWheelController
        {
            public ShuttleController(JogWheel jogWheel)
                : base(jogWheel)
            {
            }

            private double MinDialAngle
            {
                get { return 0.0 - this.JogWheel.MaxShuttleAngle; }
            }

            private double MaxDialAngle
            {
                get { return this.JogWheel.MaxShuttleAngle; }
            }

            protected override bool ResetDialWhenDoneRotating
            {
                get { return true; }
            }

            protected override double CoerceDialAngle(double pendingDialAngle, double oldDialAngle)
            {
                double newDialAngle = pendingDialAngle;
                double change = pendingDialAngle - oldDialAngle;
                bool positiveChange = change > 0;
                // Clamping applies only in the direction of motion: with a limit of 135, moving
                // from 130 to 140 gives 135 and from -130 to -140 gives -135, but a move back
                // toward zero from outside the range, as after MaxShuttleAngle is lowered, is not
                // clamped.
                if (!positiveChange && pendingDialAngle < this.MinDialAngle)
                {
                    newDialAngle = this.MinDialAngle;
                }
                else if (positiveChange && pendingDialAngle > this.MaxDialAngle)
                {
                    newDialAngle = this.MaxDialAngle;
                }

                return newDialAngle;
            }

            protected override void RaiseDialRotatedEvent(double newDialAngle, double oldDialAngle)
            {
                // Speed scales linearly with the angle and reaches ±MaxShuttleSpeed at
                // ±MaxShuttleAngle; with 135 and 3.0, an angle of 45 gives 1.0 and -90 gives -2.0,
                // and the text uses one decimal in the current culture's format.
                double degreesInUnitOfSpeed = Math.Abs(this.MaxDialAngle);
                double angleFactor = newDialAngle / degreesInUnitOfSpeed;
                double speed = this.JogWheel.MaxShuttleSpeed * angleFactor;
                this.JogWheel.ShuttleSpeed = speed.ToString("F1");
                this.JogWheel.RaiseEvent(new ShuttleEventArgs(speed));
            }

            protected override void RaiseRotationFinishedEvent()
            {
                this.JogWheel.RaiseEvent(new ShuttleEndedEventArgs());
            }
        }
    }
}
