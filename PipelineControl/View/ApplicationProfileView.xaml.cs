using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// View to represent an Application profile
    /// </summary>
    public partial class ApplicationProfileView : UserControl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ApplicationProfileView()
        {
            InitializeComponent();

            // OneWay keeps the editable TextBox from writing user edits back to the AppProfile
            // source.
            var binding = new Binding("AppProfile");
            binding.Mode = BindingMode.OneWay;
            this.AppProfile.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
