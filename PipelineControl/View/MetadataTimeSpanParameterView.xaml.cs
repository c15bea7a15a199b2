/*
 * Edits a TimeSpan Parameter with the time-code control, converting in both directions. A
 * DataContext change turns the stored TimeSpan into a TimeCode for display, and each change in the
 * control is written back as a TimeSpan through ToTimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataTimeSpanParameterView.xaml
    /// </summary>
    public partial class MetadataTimeSpanParameterView : UserControl
    {
        private Parameter parameter;

        public MetadataTimeSpanParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            Value.ValueChanged += OnTimeCodeValueChanged;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var item = DataContext as Parameter;
            if (item != null && item.TypeCode == TypeCode.TimeSpan)
            {
                parameter = item;
                // Value must hold a boxed TimeSpan here, because the unboxing cast throws for null
                // or for any other type. Parameters with other type codes never reach this line
                // because of the check above.
                Value.Value = TimeCode.FromTimeSpan((TimeSpan)parameter.Value, 29.97, false);
            }
        }

        private void OnTimeCodeValueChanged(object sender, TimeCodeChangedArgs e)
        {
            parameter.Value = Value.Value.ToTimeSpan();
        }
    }
}
