/*
 * Shows the view model's Domain and Workflow values as text, each bound by path to the control's
 * DataContext.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for VantagePluginPropertiesView.xaml
    /// </summary>
    public partial class VantagePluginPropertiesView
    {
        public VantagePluginPropertiesView()
        {   
            InitializeComponent();

            Domain.SetBinding(TextBlock.TextProperty, "Domain");
            Workflow.SetBinding(TextBlock.TextProperty, "Workflow");
        }
    }
}
