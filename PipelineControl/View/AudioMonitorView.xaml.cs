/*
 * Wires a user control's level bars and channel checkboxes to its data context in code rather than
 * in markup. After the generated InitializeComponent creates the named elements, the constructor
 * binds the height of each channel's green, yellow and red rectangle to that channel's entry in
 * AverageLevels, and binds eight checkboxes to entries of IncludeAudioChannels. No binding names a
 * source, so WPF resolves them all against the DataContext the control inherits or is given, and
 * resolves them again when it changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Obratia.Soa.Application.Pipeline.View
{
  /// <summary>
  /// Interaction logic for AudioMonitorView.xaml
  /// </summary>
  public partial class AudioMonitorView : UserControl
  {
    #region Construction.

    /// <summary>
    /// Takes no view model; until a DataContext supplies the paths, every bound property keeps its
    /// unbound value.
    /// </summary>
    public AudioMonitorView()
    {
      // Must run first: it loads the XAML and assigns the named fields such as
      // Channel1ProgressBarGreen, which are null before it, so any SetBinding placed above it
      // would throw a NullReferenceException.
      InitializeComponent();

      // Channel numbers in element names start at 1 while indexes start at 0, so channel N reads
      // AverageLevels[N-1]; for example, Channel1 reads index 0 and Channel16 reads index 15. All
      // three colored rectangles of a channel share one path, so they always receive the same
      // height value.
      Channel1ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[0]"));
      Channel1ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[0]"));
      Channel1ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[0]"));

      // Rectangle.Height binds one-way by default, so the bars only display levels and never write
      // back. A change to a single element reaches its bar only if the source raises a change
      // notification for the indexer or replaces AverageLevels as a whole.
      Channel2ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[1]"));
      Channel2ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[1]"));
      Channel2ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[1]"));

      Channel3ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[2]"));
      Channel3ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[2]"));
      Channel3ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[2]"));

      Channel4ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[3]"));
      Channel4ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[3]"));
      Channel4ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[3]"));

      Channel5ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[4]"));
      Channel5ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[4]"));
      Channel5ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[4]"));

      Channel6ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[5]"));
      Channel6ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[5]"));
      Channel6ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[5]"));

      Channel7ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[6]"));
      Channel7ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[6]"));
      Channel7ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[6]"));

      Channel8ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[7]"));
      Channel8ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[7]"));
      Channel8ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[7]"));

      Channel9ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[8]"));
      Channel9ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[8]"));
      Channel9ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[8]"));

      Channel10ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[9]"));
      Channel10ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[9]"));
      Channel10ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[9]"));

      Channel11ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[10]"));
      Channel11ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[10]"));
      Channel11ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[10]"));

      Channel12ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[11]"));
      Channel12ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[11]"));
      Channel12ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[11]"));

      Channel13ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[12]"));
      Channel13ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[12]"));
      Channel13ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[12]"));

      Channel14ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[13]"));
      Channel14ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[13]"));
      Channel14ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[13]"));

      Channel15ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[14]"));
      Channel15ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[14]"));
      Channel15ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[14]"));

      Channel16ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[15]"));
      Channel16ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[15]"));
      // These paths need AverageLevels to have at least 16 elements; when a path cannot be
      // resolved, WPF reports a binding error in trace output instead of throwing here, and the
      // affected bars keep their unbound height.
      Channel16ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevels[15]"));

      // Each checkbox name covers a pair of channels, and its binding uses the even, first index
      // of that pair: Channel_0_1 reads entry 0 and Channel_14_15 reads entry 14. This view binds
      // none of the odd entries.
      Channel_0_1.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[0]"));
      // CheckBox.IsChecked binds two-way by default, so ticking or clearing a box writes the new
      // value back into IncludeAudioChannels at that index, which requires the source to accept
      // indexed assignment.
      Channel_2_3.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[2]"));
      Channel_4_5.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[4]"));
      Channel_6_7.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[6]"));
      Channel_8_9.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[8]"));
      Channel_10_11.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[10]"));
      Channel_12_13.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[12]"));
      // The eight boxes cover entries 0 to 14 in steps of two, which lines up with the sixteen
      // level channels taken as eight pairs.
      Channel_14_15.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IncludeAudioChannels[14]"));
    }

    #endregion
  }
}
