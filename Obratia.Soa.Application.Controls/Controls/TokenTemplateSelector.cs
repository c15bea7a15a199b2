/*
 * Builds a fresh DataTemplate in code for each token item: a single-line TokenTextBox bound to
 * Value for Literal items, and a read-only TokenComboBox choosing among Formats for any other
 * item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Application.Controls
{
  public class TokenTemplateSelector: DataTemplateSelector
  {
    public TokenTemplateSelector()
    {
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      DataTemplate dt = null;

      if (item is Literal)
      {
        dt = new DataTemplate();
        // DataType is the item's runtime type, so each call yields a template tied to that
        // concrete class.
        dt.DataType = item.GetType();

        FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TokenTextBox));

        // PropertyChanged pushes each keystroke into Value rather than waiting for focus loss.
        var bindSelectedText = new Binding("Value");
        bindSelectedText.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        
        textBox.SetBinding(TextBox.TextProperty, bindSelectedText);
        textBox.SetValue(TextBox.AllowDropProperty, true);
        textBox.SetValue(TextBox.AllowDropProperty, true);
        textBox.SetValue(TextBox.MaxLinesProperty, 1);
        // A MaxLength of 0 places no limit on text length.
        textBox.SetValue(TextBox.MaxLengthProperty, 0);
        textBox.SetValue(TextBox.IsTabStopProperty, false);
        textBox.SetValue(TextBox.AcceptsReturnProperty, true);
        textBox.SetValue(TextBox.AcceptsTabProperty, false);
        textBox.SetValue(TextBox.MinWidthProperty, 8.0);

        textBox.SetValue(TextBox.MarginProperty, new Thickness(1, 1, 1, 1));

        dt.VisualTree = textBox;
      }
      else
      {
        // A null item fails the Literal test and throws at item.GetType() here.
        dt = new DataTemplate();
        dt.DataType = item.GetType();
        FrameworkElementFactory dateFactory = new FrameworkElementFactory(typeof(TokenComboBox));

        dateFactory.SetValue(ComboBox.MarginProperty, new Thickness(1, 1, 1, 1));
        dateFactory.SetValue(ComboBox.IsEditableProperty, false);
        dateFactory.SetValue(ComboBox.IsReadOnlyProperty, true);
        // Items come from the token's Formats, the selection writes back to SelectedFormat, and
        // each entry shows its FriendlyDisplay.
        dateFactory.SetBinding(ComboBox.ItemsSourceProperty, new Binding("Formats"));
        dateFactory.SetBinding(ComboBox.SelectedItemProperty, new Binding("SelectedFormat"));
        dateFactory.SetValue(ComboBox.DisplayMemberPathProperty, "FriendlyDisplay");

        dt.VisualTree = dateFactory;
      }

      return dt;
    }
  }
}
