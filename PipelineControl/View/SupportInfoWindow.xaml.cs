/*
 * Code-behind for the support-info window. It binds the profile tabs, case number field and export
 * controls to the DataContext. It also wires the custom template's title bar for dragging and its
 * close button for closing. Profile content is chosen by SupportInfoTemplateSelector, and the
 * first profile is selected when the window first loads.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Obratia.Soa.Application.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class SupportInfoWindow
	{
		public SupportInfoWindow()
		{
			InitializeComponent();

			SupportInfoProfiles.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("ProfileViewModels"));
			SupportInfoProfiles.DisplayMemberPath = "Header";
			SupportInfoProfiles.ContentTemplateSelector = new SupportInfoTemplateSelector();

			// With the PropertyChanged trigger, each keystroke reaches CaseNumber at once instead
			// of waiting for focus loss.
			var newCaseNumberBinding =
				new System.Windows.Data.Binding("CaseNumber")
				{
					Mode = System.Windows.Data.BindingMode.TwoWay,
					UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
				};

			CaseNumber.SetBinding(TextBox.TextProperty, newCaseNumberBinding);

			// The helper is given the characters that Path reports as invalid in file names.
			FilteredTextBoxHelper.CreateHelper(CaseNumber, Path.GetInvalidFileNameChars());
			
			Export.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, new System.Windows.Data.Binding("ExportCommand"));
			ExportFilePath.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ExportedZipPathText"));

			RoutedEventHandler loaded = null;
			// The handler unhooks itself first, so the first item is selected only on the first
			// Loaded event. If the list is empty at that moment, nothing gets selected later.
			loaded = delegate
			{
				this.Loaded -= loaded;
				if (SupportInfoProfiles.Items.Count > 0)
					this.SupportInfoProfiles.SelectedItem = SupportInfoProfiles.Items[0];
			};
			this.Loaded += loaded;
		}

		public override void OnApplyTemplate()
		{
			// Both template parts are optional: if either one is missing, dragging or closing is
			// simply left unwired.
			UIElement uie = this.GetTemplateChild("PART_TitleBar") as UIElement;
			if (uie != null)
				uie.MouseLeftButtonDown += (s, e) => DragMove();
			Button btn = this.GetTemplateChild("PART_CloseButton") as Button;
			if (btn != null)
				btn.Click += (s, e) => Close();

			base.OnApplyTemplate();
		}
	}
}
