/*
 * Lets a window with a custom template be dragged and closed through two named parts of that
 * template: a title-bar element that starts a drag and a button that closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for VideoWallItemPropertiesWindow.xaml
	/// </summary>
	public partial class VideoWallItemPropertiesWindow : Window
	{
		UIElement titleBarPart;
		Button closeButtonPart;

		public VideoWallItemPropertiesWindow()
		{
			InitializeComponent();
		}

		public override void OnApplyTemplate()
		{
			// Both parts must exist in the template, because the as-cast yields null for a missing
			// part and attaching the handler then throws.
			titleBarPart = GetTemplateChild("PART_TitleBar") as UIElement;
			titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

			closeButtonPart = GetTemplateChild("PART_CloseButton") as Button;
			closeButtonPart.Click += OnCloseButtonClick;

			base.OnApplyTemplate();
		}

		void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove only works while the left button is held, which is why it is called from
			// MouseLeftButtonDown.
			DragMove();
		}

	}
}
