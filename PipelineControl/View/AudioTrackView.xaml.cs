using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for AudioTrackView.xaml
    /// </summary>
    public partial class AudioTrackView : UserControl
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AudioTrackView()
        {
            InitializeComponent();

            // Bind the properties views to each UI element
            Channel.SetBinding(TextBlock.TextProperty, "Channel");
            // Selection and items bind to the same DataContext. The selected format must be among
            // ValidAudioFormats for the combo box to show it.
            AudioDataType.SetBinding(ComboBox.SelectedValueProperty, "AudioFormat");
            AudioDataType.SetBinding(ComboBox.ItemsSourceProperty, "ValidAudioFormats");

            // Respond to changes in the UI enabled state
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(LayoutItemView_IsEnabledChanged);
        }

        /// <summary>
        /// Respond to enabled state changes by updating the text color.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayoutItemView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skipped when the theme resources are absent, which leaves the default foreground.
            // Otherwise the channel text takes the enabled or disabled brush from the current
            // theme.
            if(TryFindResource("WindowBackgroundBrush") != null)
                Channel.Foreground =
                    ((this.IsEnabled == true) ?
                    TryFindResource("TextBlockTextBrush"): // enabled
                    TryFindResource("DisabledForegroundBrush")) as System.Windows.Media.Brush; // disabled
        }
    }
}
