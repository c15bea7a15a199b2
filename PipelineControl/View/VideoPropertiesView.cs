/*
 * Shows the data context's codec, vertical resolution and frame rate as text in three bound
 * TextBlocks.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class VideoPropertiesView : UserControl
	{
		public VideoPropertiesView()
		{
			InitializeComponent();

			Codec.SetBinding(TextBlock.TextProperty, "Codec");
			VerticalResolution.SetBinding(TextBlock.TextProperty, "VerticalResolution");
			Framerate.SetBinding(TextBlock.TextProperty, "FrameRate");
		}
	}
}
