/*
 * Extends ProgressBar with a second indicator whose width follows SecondValue within Minimum to
 * Maximum, drawn through template parts PART_SecondIndicator and PART_Track. SecondValue must be
 * finite and is clamped into range. Each change raises the bubbling SecondValueChanged event and
 * resizes the indicator. The indicator is also recomputed when Minimum, Maximum, IsIndeterminate
 * or the track's size change. Orientation is coerced to horizontal because only the indicator's
 * width is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// This control inherits from the ProgressBar control and can display 2 values. 
    /// </summary>
    [TemplatePart(Name="PART_SecondIndicator", Type=typeof(FrameworkElement))]
    [TemplatePart(Name="PART_Track", Type=typeof(FrameworkElement))]
    public class DoubleProgressBar : ProgressBar
    {
        private FrameworkElement partSecondIndicator;
        private FrameworkElement partTrack;

        /// <summary>
        /// Defaults to 0 and binds two-way by default. Setting NaN or infinity fails validation and
        /// throws. In-range values pass through coercion unchanged, and values outside the range
        /// are clamped to the nearer end.
        /// </summary>
        public static readonly DependencyProperty SecondValueProperty = DependencyProperty.Register("SecondValue", typeof(double), typeof(DoubleProgressBar), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnSecondValueChanged,
                    OnCoerceSecondValue), OnValidateSecondValue);
        public static readonly RoutedEvent SecondValueChangedEvent = EventManager.RegisterRoutedEvent("SecondValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(DoubleProgressBar));

        static DoubleProgressBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleProgressBar), new FrameworkPropertyMetadata(typeof(DoubleProgressBar)));
            // Replaces the inherited metadata only to add a callback, so toggling indeterminate
            // mode resizes the second indicator.
            ProgressBar.IsIndeterminateProperty.OverrideMetadata(typeof(DoubleProgressBar), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsIndeterminateChanged)));
            ProgressBar.OrientationProperty.OverrideMetadata(typeof(DoubleProgressBar), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure, 
                    null, new CoerceValueCallback(OnOrientationChanged)));
        }

        public DoubleProgressBar()
        {
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            // Re-runs coercion from the stored base value. With Maximum 100 and SecondValue 80,
            // setting Maximum to 50 gives 50, and returning it to 100 gives 80 again.
            CoerceValue(SecondValueProperty);
            UpdateSecondIndicatorLength();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            CoerceValue(SecondValueProperty);
            UpdateSecondIndicatorLength();
        }

        /// <summary>
        /// Handlers receive plain RoutedEventArgs carrying no old or new value, so they must read
        /// SecondValue themselves.
        /// </summary>
        public event RoutedEventHandler SecondValueChanged
        {
            add { AddHandler(SecondValueChangedEvent, value); }
            remove { RemoveHandler(SecondValueChangedEvent, value); }
        }

        public double SecondValue
        {
            get { return (double)GetValue(SecondValueProperty); }
            set { SetValue(SecondValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the old track before the parts are looked up again, so a reapplied template
            // leaves no handler on a discarded element.
            if (partTrack != null)
            {
                partTrack.SizeChanged -= OnTrackSizeChanged;
            }

            partSecondIndicator = GetTemplateChild("PART_SecondIndicator") as FrameworkElement;
            partTrack = GetTemplateChild("PART_Track") as FrameworkElement;

            if (partTrack != null)
            {
                partTrack.SizeChanged += OnTrackSizeChanged;
            }
        }

        private static void OnSecondValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleProgressBar element = obj as DoubleProgressBar;

            if (element != null)
            {
                element.RaiseEvent(new RoutedEventArgs(DoubleProgressBar.SecondValueChangedEvent));
                element.UpdateSecondIndicatorLength();
            }
        }

        /// <summary>
        /// Clamps to Maximum first, then Minimum. With range 0 to 100, 120 becomes 100 and -5
        /// becomes 0.
        /// </summary>
        private static object OnCoerceSecondValue(DependencyObject obj, object baseValue)
        {
            DoubleProgressBar element = obj as DoubleProgressBar;
            double num1 = (double)baseValue;
            
            if (num1 > element.Maximum)
            {
                num1 = element.Maximum;
            }
            
            if (num1 < element.Minimum)
            {
                num1 = element.Minimum;
            }

            return num1;
        }

        private static bool OnValidateSecondValue(object value)
        {
            double num1 = (double)value;
            return (!double.IsNaN(num1) && !double.IsInfinity(num1));
        }

        private static void OnIsIndeterminateChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DoubleProgressBar element = obj as DoubleProgressBar;

            if (element != null)
            {
                element.UpdateSecondIndicatorLength();
            }
        }

        private static object OnOrientationChanged(DependencyObject d, object baseValue)
        {
            Orientation orientation = (Orientation) baseValue;
            if (orientation != Orientation.Horizontal)
            {
                orientation = Orientation.Horizontal;
            }
            return orientation;
        }

        private void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSecondIndicatorLength();
        }

        private void UpdateSecondIndicatorLength()
        {
            if (partSecondIndicator != null && partTrack != null)
            {
                double num1 = this.Maximum - this.Minimum;
                // The fraction of the range filled. Indeterminate mode or an empty or inverted
                // range gives 1, a full-width indicator. With Minimum 0, Maximum 200, SecondValue
                // 50 and a 300-pixel track, the width is 0.25 × 300 = 75.
                double num2 = (this.IsIndeterminate || (num1 <= 0)) ? 1 : ((this.SecondValue - this.Minimum) / num1);
                partSecondIndicator.Width = num2 * partTrack.ActualWidth;
            }
        }
    }
}
