/*
 * Shows an item value with its units, plus a hint whose visibility is bound to HintVisibility. It
 * swaps the item's text brush from resources whenever the control's enabled state changes.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class HintedItemView : UserControl
    {
        public HintedItemView()
        {
            InitializeComponent();
            Hint.SetBinding(VisibilityProperty, new Binding("HintVisibility") );
            Item.SetBinding(TextBlock.TextProperty, "Item");
            Units.SetBinding(TextBlock.TextProperty, "Units");

            IsEnabledChanged += HintedItemView_IsEnabledChanged;
        }

        private void HintedItemView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If WindowBackgroundBrush can't be found, the foreground is left as it is. Otherwise
            // the enabled state picks TextBlockTextBrush and the disabled state picks
            // DisabledForegroundBrush.
            if (TryFindResource("WindowBackgroundBrush") != null)
            {
                Item.Foreground = (IsEnabled ? TryFindResource("TextBlockTextBrush") : TryFindResource("DisabledForegroundBrush")) as System.Windows.Media.Brush;
            }
        }
    }
}
