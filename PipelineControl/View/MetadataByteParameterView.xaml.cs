/*
 * Edits a byte-sized metadata parameter through a NumericUpDown bound two-way to Value, beside a
 * label bound to Name. The range limits depend on the parameter's TypeCode, which is known only
 * once a Parameter arrives as DataContext, so a DataContextChanged handler sets them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataByteParameterView.xaml
    /// </summary>
    public partial class MetadataByteParameterView : UserControl
    {
        public MetadataByteParameterView()
        {
            InitializeComponent();

            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            Binding binding = new Binding("Value") { Mode = BindingMode.TwoWay };
            Value.SetBinding(NumericUpDown.ValueProperty, binding);

            // The limits are reapplied each time the DataContext changes, because one view
            // instance may be given different parameters.
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext, or one that is not a Parameter, leaves the current limits
            // unchanged.
            Parameter parameter = DataContext as Parameter;
            if (null != parameter)
            {
                // SByte allows -128 to 127 and Byte allows 0 to 255. Any other type code keeps the
                // previous limits.
                if (parameter.TypeCode == TypeCode.SByte)
                {
                    Value.MinValue = sbyte.MinValue;
                    Value.MaxValue = sbyte.MaxValue;
                }
                else if (parameter.TypeCode == TypeCode.Byte)
                {
                    Value.MinValue = byte.MinValue;
                    Value.MaxValue = byte.MaxValue;
                }
            }
        }
    }
}
