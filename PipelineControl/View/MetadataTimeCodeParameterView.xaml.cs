/*
 * Edits a TimeCode Parameter with a time-code control that is kept in step by hand rather than by
 * binding. A DataContext change copies the Parameter's value into the control, and each
 * ValueChanged event writes the control's value back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using TextBox = System.Windows.Controls.TextBox;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataTimeCodeParameterView.xaml
    /// </summary>
    public partial class MetadataTimeCodeParameterView : UserControl
    {
        private Parameter parameter;

        public MetadataTimeCodeParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            DataContextChanged += OnDataContextChanged;
            Value.ValueChanged += OnTimeCodeValueChanged;
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Parameter item = DataContext as Parameter;
            // Parameters of other type codes are ignored and the earlier one stays stored. A Value
            // that is not a TimeCode reaches the control as null.
            if (item != null && item.TypeCode == TypeCode.TimeCode)
            {
                parameter = item;
                Value.Value = parameter.Value as TimeCode;
            }
        }

        private void OnTimeCodeValueChanged(object sender, TimeCodeChangedArgs e)
        {
           parameter.Value = Value.Value;
        }

    }
}
