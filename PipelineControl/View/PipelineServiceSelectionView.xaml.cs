/*
 * Shows a pipeline service's name as text and paints a shape's Fill from the service's State
 * property.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for PipelineServiceSelectionView.xaml
	/// </summary>
	public partial class PipelineServiceSelectionView
	{
		public PipelineServiceSelectionView()
		{
			InitializeComponent();

			State.SetBinding(System.Windows.Shapes.Shape.FillProperty, "State");
			PipelineName.SetBinding(System.Windows.Controls.TextBlock.TextProperty, "Name");
		}
	}
}
