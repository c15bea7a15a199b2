/*
 * Splits pipeline properties into generic, video and audio sections. Each section is a child view
 * whose data context is bound to the matching view-model property of this view's own data context.
 */
#region using

using System.Windows.Controls;

#endregion

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PipelinePropertiesView.xaml
    /// </summary>
    public partial class PipelinePropertiesView : UserControl
    {
        public PipelinePropertiesView()
        {
            InitializeComponent();
            GenericProperties.SetBinding(DataContextProperty, "GenericPropertiesViewModel");
            VideoProperties.SetBinding(DataContextProperty, "VideoPropertiesViewModel");
            AudioProperties.SetBinding(DataContextProperty, "AudioPropertiesViewModel");
        }
    }
}
