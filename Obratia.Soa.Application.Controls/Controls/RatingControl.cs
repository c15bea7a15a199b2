namespace Obratia.Soa.Application.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Control for display of current, allowed and disabled ratings (filters)
    /// </summary>
    public class RatingControl : Control
    {
        #region Fields
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty IsHighlightedProperty;
        #endregion

        #region Constructors and destructors.
        /// <summary>
        /// Value defaults to 1 and IsHighlighted to false. Neither has a change callback or
        /// coercion, so any int is stored unchanged.
        /// </summary>
        static RatingControl()
        {
            RatingControl.ValueProperty =
            DependencyProperty.Register(
            "Value",
            typeof(int),
            typeof(RatingControl),
            new UIPropertyMetadata(1));

            RatingControl.IsHighlightedProperty =
            DependencyProperty.Register(
            "IsHighlighted",
            typeof(bool),
            typeof(RatingControl),
            new UIPropertyMetadata(false));

            // Overriding the default style key makes the control look up the theme style keyed by
            // RatingControl, which supplies its template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingControl), new FrameworkPropertyMetadata(typeof(RatingControl)));
        }

        public RatingControl()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        /// <value>The value.</value>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the Highlighted property.
        /// </summary>
        /// <value>
        /// The highlighted.
        /// </value>
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        #endregion
    }
}
