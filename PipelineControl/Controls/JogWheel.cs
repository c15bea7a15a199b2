namespace Obratia.Soa.Application.Pipeline.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;


    /// <summary>
    /// Direction is chosen from the sign of the change in dial angle; a change of zero counts as
    /// counter-clockwise.
    /// </summary>
    public enum RotateDirection {
        Clockwise,
        CounterClockwise
    }

    /// <summary>
    /// Carries the direction plus an amount that is always non-negative, so consumers never see a
    /// signed value.
    /// </summary>
    public class RotatedEventArgs : RoutedEventArgs {
        private RotateDirection direction;
        private double degreesRotated;

        public RotatedEventArgs(RotateDirection direction, double degreesRotated) : base(JogWheel.RotatedEvent) {
            this.direction = direction;
            this.degreesRotated = degreesRotated;
        }

        public RotateDirection Direction {
            get { return direction; }
        }

        public double DegreesRotated {
            get { return degreesRotated; }
        }
    }

    public delegate void RotatedRoutedEventHandler(object sender, RotatedEventArgs args);

    /// <summary>
    /// Both template parts are optional; every use checks for null, and without the knob the wheel
    /// cannot be turned.
    /// </summary>
    [TemplatePart(Name = "PART_Dial", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_Knob", Type = typeof(UIElement))]
    public class JogWheel : Control {
        private UIElement partDial;
        private UIElement partKnob;
        private Boolean rotateModeOn = false;
        private double currentKnobAngle = 0.0;

        #region Event Registration

        // Create a custom routed event by first registering a RoutedEventID 
        // This event uses the bubbling routing strategy 
        public static readonly RoutedEvent RotatedEvent = EventManager.RegisterRoutedEvent(
             "Rotated", RoutingStrategy.Bubble, typeof(RotatedRoutedEventHandler), typeof(JogWheel));

        // Provide CLR accessors for the event 
        public event RotatedRoutedEventHandler Rotated {
            add { AddHandler(RotatedEvent, value); }
            remove { RemoveHandler(RotatedEvent, value); }
        }

        #endregion

        static JogWheel() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(JogWheel), new FrameworkPropertyMetadata(typeof(JogWheel)));
        }

        /// <summary>
        /// Arranging the parts of the control
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Get the dial, on our template
            partDial = GetTemplateChild("PART_Dial") as UIElement;
            if (partDial != null) {
                // Fresh RotateTransforms are assigned here because later code casts
                // RenderTransform to RotateTransform.
                partDial.RenderTransform = new RotateTransform();
            }

            // Get the knob on our template
            partKnob = GetTemplateChild("PART_Knob") as UIElement;
            if (partKnob != null) {
                partKnob.RenderTransform = new RotateTransform();
            }
        }

        /// <summary>
        /// If the size changes, we need to change how we rotate the diaglet
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);

            // Adjust the rotation centers
            if (partDial != null) {
                RotateTransform rotateTransform = partDial.RenderTransform as RotateTransform;
                rotateTransform.CenterX = this.ActualWidth / 2;
                // The dial centre uses the width for both axes, so the dial turns about the centre
                // of a square whose side equals the control width.
                rotateTransform.CenterY = (this.ActualWidth / 2);
            }

            if (partKnob != null) {
                RotateTransform rotateTransform = partKnob.RenderTransform as RotateTransform;
                rotateTransform.CenterX = partKnob.RenderSize.Width / 2;
                rotateTransform.CenterY = partKnob.RenderSize.Width / 2;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            // Rotation starts only when the press lands directly on the knob, not elsewhere on the
            // dial.
            if (e.ButtonState == MouseButtonState.Pressed && partKnob != null
                            && Mouse.DirectlyOver == partKnob) {
                // Capturing the mouse keeps move and up events coming when the pointer leaves the
                // control mid-drag.
                bool isCaptured = CaptureMouse();
                if (isCaptured && e.ButtonState == MouseButtonState.Pressed) {
                    // Fire into dial mode and swollow the event
                    rotateModeOn = true;
                    e.Handled = true;
                }
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            if (rotateModeOn) {
                Point pos = GetCartesianPosition();
                Vector currVector = MakeUnitVector(pos);

                // Reference vector pointing straight up
                Vector knobVector = MakeUnitVector(new Point(0, 1));

                // Rotate the dial, if the knob is there
                if (partKnob != null) {

                    // Vector.AngleBetween gives a signed angle from -180 to 180, so the dial angle
                    // is absolute, not accumulated. Example: a pointer straight right of centre
                    // gives (1,0) against up (0,1), which is 90.
                    double angleTo = Vector.AngleBetween(currVector, knobVector);
                    RotateDial(angleTo);
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            // Only a capture taken by this control is released, so an up without a preceding drag
            // is passed on untouched.
            if (e.ButtonState == MouseButtonState.Released && Mouse.Captured == this) {
                ReleaseMouseCapture();
                rotateModeOn = false;
                e.Handled = true;
            }

            base.OnMouseLeftButtonUp(e);
        }

        protected virtual void OnRotated(double degreesRotated) {
            RotateDirection direction = degreesRotated > 0 ?
                                RotateDirection.Clockwise :
                                RotateDirection.CounterClockwise;
            double amount = Math.Abs(degreesRotated);
            RaiseEvent(new RotatedEventArgs(direction, amount));
        }

        private void RotateDial(double angleTo) {
            if (partDial != null) {
                RotateTransform rotateTransform = partDial.RenderTransform as RotateTransform;
                rotateTransform.Angle = angleTo;

                partDial.InvalidateProperty(UIElement.RenderTransformProperty);

                // Send out a rotated event
                double old = currentKnobAngle;
                currentKnobAngle = angleTo;
                ReorientKnob(currentKnobAngle);
                // The event reports the change since the last move, not the absolute angle.
                // Example: moving from 170 to -170 across the bottom reports the 20 degrees
                // the pointer actually moved.
                double delta = angleTo - old;
                if (delta > 180) {
                    delta -= 360;
                } else if (delta < -180) {
                    delta += 360;
                }
                OnRotated(delta);
            }
        }

        private void ReorientKnob(double rotateBackFrom) {
            if (partKnob != null) {
                RotateTransform rotateTransform = partKnob.RenderTransform as RotateTransform;
                // Counter-rotating the knob by the dial angle keeps it upright while it travels
                // round the dial.
                rotateTransform.Angle = -1 * rotateBackFrom;

                partKnob.RenderTransform.InvalidateProperty(UIElement.RenderTransformProperty);
            }
        }

        private Point GetCartesianPosition() {
            // The position of the mouse relative to the control's center,
            // converted from pixels to cartesian coords.
            Point position = Mouse.GetPosition(this);
            double halfWidth = this.ActualWidth / 2;
            // Y is flipped so positive points up, matching the upward reference vector. Example:
            // width 100, mouse at (75,25) gives (25,25).
            Point currPos = new Point(
                       position.X - halfWidth,
                       halfWidth - position.Y);

            return currPos;
        }

        private Vector MakeUnitVector(Point currPos) {
            // Vector of radial from center
            Vector vector = new Vector(currPos.X, currPos.Y);
            // At the exact centre the vector is zero and normalizing gives NaN components.
            vector.Normalize();
            return vector;
        }
    }
}
