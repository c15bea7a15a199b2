/*
 * Tab header that shows a document's icon with its tooltip, its name in a bound colour, and the
 * engine time. The time is visible only while ClipsViewModel.IsEngineActive is true, because
 * BooleanToVisibilityConverter maps false to Collapsed.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class DocumentTabHeaderView
	{
		public DocumentTabHeaderView ()
		{
			InitializeComponent ();
			
			DocumentImage.SetBinding (Image.SourceProperty, new System.Windows.Data.Binding ("DocumentImage"));
			DocumentImage.SetBinding (ToolTipProperty, new System.Windows.Data.Binding ("DocumentImageToolTip"));
			DisplayName.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("DisplayName"));
			DisplayName.SetBinding (TextBlock.ForegroundProperty, new System.Windows.Data.Binding ("DisplayColor"));
			
			Time.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("ClipsViewModel.DocumentModel.CurrentEngineTime"));
			Time.SetBinding (VisibilityProperty, new System.Windows.Data.Binding ("ClipsViewModel.IsEngineActive") { Converter = new BooleanToVisibilityConverter () });
		}
	}
}
