/*
 * Lists a Parameter collection and picks an editor view for each item from its type code. The
 * constructor binds the ListBox to the DataContext's Parameters and installs LabelItemSelector,
 * which WPF asks for a template for each item. For each item, the selector asks BaseView for a
 * template that pairs the chosen view type with Parameter. The view built from that template then
 * has the item as its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Vocabulary;
using TypeCode = Obratia.Soa.Vocabulary.TypeCode;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataLabelView.xaml
    /// </summary>
    public partial class MetadataLabelView : UserControl
    {
        public MetadataLabelView()
        {
            InitializeComponent();
            Parameters.SetBinding(ListBox.ItemsSourceProperty, new Binding("Parameters"));
            Parameters.ItemTemplateSelector = new LabelItemSelector();
        }

        public class LabelItemSelector : DataTemplateSelector
        {
            /// <summary>
            /// WPF calls this once per list item as it is shown. The choice depends only on
            /// TypeCode and, for strings, on Options, so changing either on an item already shown
            /// does not by itself pick a new template.
            /// </summary>
            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                //Access the item itself as a Parameter
                Parameter parameter = item as Parameter;

                if (parameter != null)
                {
                    //select template based on type code
                    switch (parameter.TypeCode)
                    {
                        case TypeCode.String:
                            // A String Parameter with any non-null Options gets the options view;
                            // only a null Options gives the free-text view.
                            if (parameter.Options == null)
                            {
                                return BaseView.GetDataTemplate(typeof(MetadataStringParameterView), typeof(Parameter));
                            }
                            else
                            {
                                return BaseView.GetDataTemplate(typeof(MetadataStringOptionsParameterView), typeof(Parameter));
                            }
                        case TypeCode.Boolean:
                            return BaseView.GetDataTemplate(typeof(MetadataBoolParameterView), typeof(Parameter));

                        // All integer widths share one view, which maps these codes to an integer
                        // entry mode and maps Double or Decimal to a floating one.
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                        // Double and Decimal use the numeric text box.
                        case TypeCode.Double:
                        case TypeCode.Decimal:
                            return BaseView.GetDataTemplate(typeof(MetadataIntParameterView), typeof(Parameter));

                        case TypeCode.SByte:
                        case TypeCode.Byte:
                            // Byte and SByte go to their own view rather than the numeric one,
                            // whose string converter has no byte cases.
                            return BaseView.GetDataTemplate(typeof(MetadataByteParameterView), typeof(Parameter));

                        case TypeCode.Char:
                            return BaseView.GetDataTemplate(typeof(MetadataCharParameterView), typeof(Parameter));

                        case TypeCode.DateTime:
                            return BaseView.GetDataTemplate(typeof(MetadataDateTimeParameterView), typeof(Parameter));

                        case TypeCode.Guid:
                            return BaseView.GetDataTemplate(typeof(MetadataGuidParameterView), typeof(Parameter));

                        case TypeCode.TimeCode:
                            return BaseView.GetDataTemplate(typeof(MetadataTimeCodeParameterView), typeof(Parameter));

                        case TypeCode.Priority:
                            return BaseView.GetDataTemplate(typeof(MetadataPriorityParameterView), typeof(Parameter));

                        case TypeCode.Color:
                            return BaseView.GetDataTemplate(typeof (MetadataColorParameterView), typeof (Parameter));

                        case TypeCode.Empty:
                            // An Empty code gets a template for a plain UserControl, so the row
                            // shows no editor. An unknown code gets null instead.
                            return BaseView.GetDataTemplate(typeof (UserControl), typeof (Parameter));

                        case TypeCode.TimeSpan:
                            return BaseView.GetDataTemplate(typeof (MetadataTimeSpanParameterView), typeof (Parameter));

                        case TypeCode.Image:
                            return BaseView.GetDataTemplate(typeof (MetadataImageParameterView), typeof (Parameter));
                        case TypeCode.Uri:
                            return BaseView.GetDataTemplate(typeof (MetadataUriParameterView), typeof (Parameter));
                        case TypeCode.MailAddressCollection:
                            return BaseView.GetDataTemplate(typeof (MetadataMailAddressCollectionParameterView), typeof (Parameter));
                    }
                }
                // Items that are not Parameters, and type codes without a case above such as
                // Single, get null, so WPF falls back to its default presentation for them.
                return null;
            }
        }
    }
}
