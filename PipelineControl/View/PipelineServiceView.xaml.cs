/*
 * Code-behind showing a pipeline service's state, name, address, format, version, presentation and
 * NIC name. IsRoutable recolours the NIC name and controls the update-route button, which is bound
 * to UpdateRouteCommand.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for PipelineServiceView.xaml
	/// </summary>
	public partial class PipelineServiceView
	{
		public PipelineServiceView()
		{
			InitializeComponent();

			State.SetBinding(System.Windows.Shapes.Shape.FillProperty, "State");
			StateText.SetBinding(TextBlock.TextProperty, "StateText");
			PipelineName.SetBinding(TextBlock.TextProperty, "Name");
			IPAddress.SetBinding(TextBlock.TextProperty, "IPAddress");
			Format.SetBinding(TextBlock.TextProperty, "Format");
			Version.SetBinding(TextBlock.TextProperty, "Version");
			Type.SetBinding(TextBlock.TextProperty, "Presentation");
			NIC.SetBinding(TextBlock.TextProperty, "NICName");

			// The converter receives White and Red brushes and picks one from IsRoutable to colour
			// the NIC name.
			NIC.SetBinding(TextBlock.ForegroundProperty, new Binding("IsRoutable")
			{
				Converter = new BoolToObjectConverter(Brushes.White, Brushes.Red)
			});

			// The button's Visibility comes from IsRoutable through the converter, so the route
			// button appears or hides as routability changes.
			UpdateRoute.SetBinding(Button.VisibilityProperty, new Binding("IsRoutable")
			{
				Converter = new BoolToInvisibilityConverter()
			});

			UpdateRoute.SetBinding(ButtonBase.CommandProperty, new Binding("UpdateRouteCommand"));
		}
	}
}
