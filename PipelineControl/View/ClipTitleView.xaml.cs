using System.Windows.Controls;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// The Clip Title element view.
	/// </summary>
	public partial class ClipTitleElementView
	{
		#region Constructors and finalizers
		/// <summary>
		/// Constructs a new instance of the ClipTitleElementView Class.
		/// </summary>
		public ClipTitleElementView()
		{
			InitializeComponent();
			Border.SetBinding(Border.BackgroundProperty, new Binding("Background"));
			Text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
		}
		#endregion
	}

	/// <summary>
	/// The Clip Title view.
	/// </summary>
	public partial class ClipTitleView
	{
		#region Constructors and finalizers
		/// <summary>
		/// Constructs a new instance of the ClipTitleView Class.
		/// </summary>
		public ClipTitleView()
		{
			InitializeComponent();
			Title.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Title"));
			// Each title element is rendered through a template pairing ClipTitleElementView with
			// ClipTitleElementViewModel, so items must be of that view model type to get this
			// view.
			Title.ItemTemplate = BaseView.GetDataTemplate(typeof (ClipTitleElementView), typeof(ClipTitleElementViewModel));
			InformationIcon.SetBinding(VisibilityProperty, new Binding("InformationVisibility"));
			// If the WarningIcon resource cannot be found or is not a DrawingImage, Source is null
			// and the icon shows nothing even when visible.
			InformationIcon.Source = TryFindResource("WarningIcon") as System.Windows.Media.DrawingImage;
			InformationBorder.SetBinding(Border.BorderThicknessProperty, new Binding("InformationBorderThickness"));
		}
		#endregion
	}
}
