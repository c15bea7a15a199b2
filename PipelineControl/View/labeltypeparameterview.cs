/*
 * Edits one label parameter: its name, a type chosen from String or Content_Value, and a delete
 * button. The delete button sends the parameter through the DeleteParameter routed command.
 */
#region using

using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Obratia.Soa.Application.Pipeline.RoutedCommands;
using Obratia.Soa.Application.Pipeline.Properties;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class LabelTypeParameterView
    {
        public LabelTypeParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBox.TextProperty, new Binding("Name"));
            ParameterName.Message = Properties.Resources.LabelParameterNameEmptyMessage;
            ValueType.SetBinding(Selector.SelectedValueProperty, new Binding("TypeCode"));
            ValueType.Items.Add(TypeCode.String);
            ValueType.Items.Add(TypeCode.Content_Value);
            Delete.Command = LabelCommands.DeleteParameter;
            // The whole view's visibility comes from ValueType passed through
            // NullToVisibilityConverter.
            SetBinding(VisibilityProperty, new Binding("ValueType") { Converter = new NullToVisibilityConverter() });
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribes straight away so the command parameter is set only on the first load.
            // It is set only when the data context is a Parameter.
            Loaded -= OnLoaded;
            var property = DataContext as Obratia.Soa.Vocabulary.Parameter;
            if (property != null)
            {
                Delete.CommandParameter = property;
            }
        }
    }
}
