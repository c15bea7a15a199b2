/*
 * ListBox whose generated containers are EditableListBoxItem; items already of that type serve as
 * their own containers, and the default style is looked up under this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    [StyleTypedProperty(Property="ItemContainerStyle", StyleTargetType=typeof(EditableListBoxItem))]
    public class EditableListBox : ListBox
    {
        public EditableListBox()
        {
        }

        static EditableListBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableListBox), new FrameworkPropertyMetadata(typeof(EditableListBox)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is EditableListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new EditableListBoxItem();
        }
    }
}
