using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Holds a single selected token item.
    /// </summary>
    public class TokenComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenComboBoxItem"/> class.
        /// </summary>
        public TokenComboBoxItem()
        {
        }
        /// <summary>
        /// Initializes static members of the <see cref="TokenComboBoxItem"/> class.
        /// </summary>
        static TokenComboBoxItem()
        {
            // Points the default style key at this type so a theme style keyed by
            // TokenComboBoxItem is applied instead of the ComboBoxItem style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenComboBoxItem),
                new FrameworkPropertyMetadata(typeof(TokenComboBoxItem)));
        }
    }
    /// <summary>
    /// A styleable combo box control that holds available Token items.
    /// </summary>
    [System.Windows.StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TokenComboBoxItem))]
    public class TokenComboBox : ComboBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenComboBox"/> class.
        /// </summary>
        public TokenComboBox()
        {
       }

        /// <summary>
        /// Initializes static members of the <see cref="TokenComboBox"/> class.
        /// </summary>
        static TokenComboBox()
        {
            // Points the default style key at this type so a theme style keyed by TokenComboBox is
            // used.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TokenComboBox),
                new FrameworkPropertyMetadata(typeof(TokenComboBox)));
        }

        #region Methods

        /// <summary>
        /// When overridden in a derived class, returns a new instance of a TokenComboBox item as
        /// a container.
        /// </summary>
        /// <returns>
        /// A TokenComboBoxItem.
        /// </returns>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            // Each generated item container is a TokenComboBoxItem so the ItemContainerStyle
            // target type stated on the class applies.
            return new TokenComboBoxItem();
        }

        /// <summary>
        /// Defines whether the item is a TokenComboBoxItem.
        /// </summary>
        /// <param name="item">Item in question.</param>
        /// <returns>True if item is TokenComboBoxItem.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TokenComboBoxItem;
        }


        #endregion Methods
    }
}
