/*
 * Displays general pipeline properties by binding three text blocks one-way to the Pipeline,
 * Container and CaptureLocation properties of the inherited data context.
 */
#region using

using System.Windows.Controls;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class GeneralPropertiesView : UserControl
    {
        public GeneralPropertiesView()
        {
            InitializeComponent();
            Pipeline.SetBinding(TextBlock.TextProperty, "Pipeline");
            Container.SetBinding(TextBlock.TextProperty, "Container");
            CaptureLocation.SetBinding(TextBlock.TextProperty, "CaptureLocation");
        }
    }
}
