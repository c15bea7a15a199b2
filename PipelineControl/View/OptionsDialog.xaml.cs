/*
 * Code-behind for the options dialog. Each options area gets its own sub-view model from the
 * dialog's DataContext, and the OK and Cancel buttons bind to SaveCommand and CancelCommand. The
 * template's title bar drags the window. Its close button runs the cancel command. The window
 * closes when the view model raises RequestClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	///   Interaction logic for OptionsDialog.xaml
	/// </summary>
	public partial class OptionsDialog
	{
		UIElement titleBarPart;
		Button closeButtonPart;

		public OptionsDialog()
		{
			InitializeComponent();

			// Binding each section's DataContext to a property path lets every options area work
			// against its own view model while sharing the dialog's context.
			CaptureOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("CaptureOptionsViewModel"));
			DeviceOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("DeviceOptionsViewModel"));
			PlayOutOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("PlayOutOptionsViewModel"));
			UpdateCheckOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("UpdateOptionsViewModel"));
			DiscoveryOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("DiscoveryOptionsViewModel"));
			SecurityOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("SecurityOptionsViewModel"));

			ContainerOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("ContainerOptionsViewModel"));

			LicenseOptions.SetBinding(DataContextProperty, new System.Windows.Data.Binding("LicenseOptionsViewModel"));

			Cancel.SetBinding(ButtonBase.CommandProperty, new System.Windows.Data.Binding("CancelCommand"));
			OK.SetBinding(ButtonBase.CommandProperty, new System.Windows.Data.Binding("SaveCommand"));
		}

		public override void OnApplyTemplate()
		{
			// The template must supply PART_TitleBar and PART_CloseButton; the as-casts yield null
			// otherwise, and the handler wiring then throws.
			titleBarPart = GetTemplateChild("PART_TitleBar") as UIElement;
			titleBarPart.MouseLeftButtonDown += OnTitleBarLeftMouseButtonDown;

			closeButtonPart = GetTemplateChild("PART_CloseButton") as Button;
			closeButtonPart.Click += OnCloseButtonClick;

			base.OnApplyTemplate();
		}
		/// <summary>
		/// Any changed property whose old value is a BaseViewModel is unhooked and whose new value
		/// is one is hooked, so RequestClose follows the current model.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.OldValue is BaseViewModel old)
			{
				old.RequestClose -= OnViewModelRequestClose;
			}

			if (e.NewValue is BaseViewModel new_value)
			{
				new_value.RequestClose += OnViewModelRequestClose;
			}
		}

		private void OnViewModelRequestClose(object sender, EventArgs e)
		{
			// Unhooking before Close leaves the model holding no reference to this window.
			if (DataContext is BaseViewModel viewModel)
			{
				viewModel.RequestClose -= OnViewModelRequestClose;
			}

			Close();
		}

		void OnTitleBarLeftMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove needs the left button held, which this MouseLeftButtonDown handler
			// guarantees.
			DragMove();
		}

		void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			// The close button uses the same CancelCommand as the Cancel button, so the window
			// closes through the model's cancel logic rather than directly.
			if (DataContext is ApplicationOptionsViewModel viewModel)
			{
				viewModel.CancelCommand.Execute(null);
			}
		}
	}
}
