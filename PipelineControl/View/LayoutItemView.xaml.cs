/*
 * Binds a layout item's text, hint and expander visibility, and its audio-track list, to the data
 * context. It also swaps the item text's foreground brush whenever the view's enabled state
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for LayoutItemView.xaml
	/// </summary>
	public partial class LayoutItemView
	{
		public LayoutItemView()
		{
			InitializeComponent();

			Hint.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("HintVisibility"));
			Item.SetBinding(TextBlock.TextProperty, "Item");

			AudioTracks.ItemTemplate = BaseView.GetDataTemplate(typeof(AudioTrackView), typeof(AudioTrack));
			AudioTracks.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("AudioTracks"));

			Expander.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("ExpanderVisibility"));
			
			IsEnabledChanged += LayoutItemView_IsEnabledChanged;
		}

		private void LayoutItemView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The brushes are swapped only when WindowBackgroundBrush resolves from resources;
			// otherwise the text keeps whatever foreground it has.
			if (TryFindResource("WindowBackgroundBrush") != null)
			{
				// If the chosen resource is missing or is not a Brush, the cast gives null and the
				// foreground is set to null.
				Item.Foreground = (IsEnabled ? TryFindResource("TextBlockTextBrush") : TryFindResource("DisabledForegroundBrush")) as Brush;
			}
		}
	}
}
