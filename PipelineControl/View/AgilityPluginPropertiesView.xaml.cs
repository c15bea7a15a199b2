using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// View to represent an Agility Plugin
    /// </summary>
    public partial class AgilityPluginPropertiesView : UserControl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public AgilityPluginPropertiesView()
        {
            InitializeComponent();

            // Paths resolve against the inherited DataContext; a missing property leaves the text
            // empty rather than failing.
            this.Domain.SetBinding(TextBlock.TextProperty, "Domain");
            this.JobProfile.SetBinding(TextBlock.TextProperty, "JobProfile");
        }
   }
}
