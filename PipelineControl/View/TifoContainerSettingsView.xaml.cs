/*
 * Binds the UseVersion4 check box two-way to the data context's UseVersion4 flag and takes its
 * tooltip from the UseVersion4ToolTip resource string.
 */
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Primitives = System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class TifoContainerSettingsView : BaseView
    {
        public TifoContainerSettingsView()
        {
            InitializeComponent();

            UseVersion4.SetBinding(Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("UseVersion4"));
            UseVersion4.ToolTip = Properties.Resources.UseVersion4ToolTip;
        }
    }
}
