/*
 * Shows a trace log's FileContents. The OneWay binding never writes text box edits back to the
 * data context.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TraceLogProfileView: UserControl
    {
        public TraceLogProfileView()
        {
            InitializeComponent();
            var binding = new System.Windows.Data.Binding("FileContents") {Mode = System.Windows.Data.BindingMode.OneWay};
            FileContents.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
