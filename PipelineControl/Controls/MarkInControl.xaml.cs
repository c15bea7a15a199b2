using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A simple ListViewItem that has special styling.
    /// </summary>
    public class MarkInListBoxItem : ListBoxItem
    {
        public MarkInListBoxItem() { }

        static MarkInListBoxItem()
        {
            // Replace the item container's style with this styling change
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MarkInListBoxItem),
                new FrameworkPropertyMetadata(typeof(MarkInListBoxItem)));
        }
    }
}
