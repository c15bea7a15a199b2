using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// The audio properties view control.
    /// </summary>
    public partial class AudioPropertiesView : UserControl
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AudioPropertiesView()
        {
            // Bindings resolve against the DataContext, so these paths must match its property
            // names. A missing one leaves the text empty.
            InitializeComponent();

            // Bind the file properties views to each UI element
            Channels.SetBinding(TextBlock.TextProperty, "Channels");
            SampleRate.SetBinding(TextBlock.TextProperty, "SampleRate");
            Quality.SetBinding(TextBlock.TextProperty, "Quality");
            Format.SetBinding(TextBlock.TextProperty, "Format");
        }
    }
}
