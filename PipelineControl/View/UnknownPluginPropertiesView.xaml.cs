using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for UnknownPluginPropertiesView.xaml
    /// </summary>
    public partial class UnknownPluginPropertiesView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownPluginPropertiesView"/> class.
        /// </summary>
        public UnknownPluginPropertiesView()
        {
            InitializeComponent();
            
            // Lists the items of the DataContext's Parameters property, using whatever item
            // template comes from the surrounding resources.
            this.Parameters.SetBinding(ItemsControl.ItemsSourceProperty, "Parameters");
        }
    }
}
