/*
 * Code-behind for a view derived from BaseView. Its constructor only loads the markup-defined
 * layout and adds no bindings or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Media;
using System.ComponentModel.Composition;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class SV3ContainerSettingsView:BaseView
    {
        public SV3ContainerSettingsView()
        {
            InitializeComponent();
        }
    }
}
