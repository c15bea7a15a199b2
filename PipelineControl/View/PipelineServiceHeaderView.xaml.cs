/*
 * Wires the header's column buttons to the data context's SortCommand and the Refresh button to
 * its RefreshCommand. Each sort button passes its own element name as the command parameter, so a
 * single command can tell which column was clicked.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PipelineServiceHeaderView.xaml
    /// </summary>
    public partial class PipelineServiceHeaderView
    {

        public PipelineServiceHeaderView()
        {
            InitializeComponent();

            // The parameter is the element's XAML name, a fixed string. Renaming an element in the
            // XAML therefore changes the sort key that SortCommand receives.
            StatusText.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            StatusText.CommandParameter = StatusText.Name;

            PipelineName.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            PipelineName.CommandParameter = PipelineName.Name;

            IPAddress.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            IPAddress.CommandParameter = IPAddress.Name;

            Source.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            Source.CommandParameter = Source.Name;

            Version.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            Version.CommandParameter = Version.Name;

            Type.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            Type.CommandParameter = Type.Name;

            NIC.SetBinding(Button.CommandProperty, new Binding("SortCommand"));
            NIC.CommandParameter = NIC.Name;

            // Refresh gets no CommandParameter, so RefreshCommand is invoked with null.
            Refresh.SetBinding(Button.CommandProperty, new Binding("RefreshCommand"));
        }
    }
}
