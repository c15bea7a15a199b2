using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for CopyFilePluginPropertiesView.xaml
    /// </summary>
    public partial class CopyFilePluginPropertiesView: UserControl
    {
        /// <summary>
        /// Initializes a new instance of the CopyFilePluginPropertiesView class.
        /// </summary>
        public CopyFilePluginPropertiesView()
        {
            InitializeComponent();

            // Display only: all three fields are bound to read-only TextBlocks.
            this.OutputPath.SetBinding(TextBlock.TextProperty, "OutputPath");
            this.FileAlreadyExists.SetBinding(TextBlock.TextProperty, "FileAlreadyExistsAction");
            this.AppendDateAndTime.SetBinding(TextBlock.TextProperty, "AppendDateAndTime");
        }
    }
}
