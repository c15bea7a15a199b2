using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// The View for the AVID MXF properties dialog in the graph tool.
	/// </summary>
	public partial class AvidMxfCopyFilePluginPropertiesView
	{
		#region Constructors and Finalizers
		/// <summary>
		/// Constructs a new instance of the AVID MXF properties settings view.
		/// </summary>
		public AvidMxfCopyFilePluginPropertiesView()
		{
			InitializeComponent();
			// All four fields are read-only TextBlocks bound to the DataContext, so this view
			// displays properties and never edits them.
			AafFilePath.SetBinding(TextBlock.TextProperty, "AafFilePath");
			MxfFilePath.SetBinding(TextBlock.TextProperty, "MxfFilePath");
			FileAlreadyExists.SetBinding(TextBlock.TextProperty, "FileAlreadyExists");
			AppendDateAndTime.SetBinding(TextBlock.TextProperty, "AppendDateAndTime");
		}
		#endregion
	}
}
