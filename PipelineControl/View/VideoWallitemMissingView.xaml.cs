/*
 * Stands in for a wall item whose document cannot be found: it sizes itself to the item's image
 * dimensions, shows a message naming the missing path, and lets the user pick a replacement
 * pipeline file. The chosen path is not applied here. Instead it is raised as a bubbling
 * UpdateVideoItemDocument routed event that carries the view model and the path, for an ancestor
 * to handle.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for VideoWallitemMissingView.xaml
	/// </summary>
	public partial class VideoWallitemMissingView : UserControl
	{
		public static readonly RoutedEvent UpdateVideoItemDocumentEvent = EventManager.RegisterRoutedEvent("UpdateVideoItemDocument", RoutingStrategy.Bubble, typeof(UpdateVideoItemDocumentHandler), typeof(VideoWallitemMissingView));

		public event UpdateVideoItemDocumentHandler UpdateVideoItemDocument
		{
			add { AddHandler(UpdateVideoItemDocumentEvent, value); }
			remove { RemoveHandler(UpdateVideoItemDocumentEvent, value); }
		}

		public VideoWallitemMissingView()
		{
			InitializeComponent();
			SetBinding(WidthProperty, new System.Windows.Data.Binding("ImageSourceWidth") { Mode = System.Windows.Data.BindingMode.OneWay});
			SetBinding(HeightProperty, new System.Windows.Data.Binding("ImageSourceHeight") { Mode = System.Windows.Data.BindingMode.OneWay});
			// Declared before it is assigned so the lambda can refer to itself and detach after
			// its first run.
			RoutedEventHandler loadedHandler = null;
			loadedHandler = (sender, e) =>
			{
				var vm = DataContext as VideoWallItemViewModel;
				Loaded -= loadedHandler;
				// The message is filled at first load because DataContext is not yet available in
				// the constructor. It needs a VideoWallItemViewModel with a DocumentModel, and the
				// path fills the resource string's placeholder.
				MissingDocument.Text = String.Format(Properties.Resources.VideoWallItemMissingText, vm.DocumentModel.Path);
			};
			Loaded += loadedHandler;

			Browse.Click += OnBrowseClick;
		}

		void OnBrowseClick(object sender, RoutedEventArgs e)
		{
			// Allows picking a single existing file, starting in the user's Personal folder, and
			// shows only the five pipeline extensions.
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
			                                        	{
			                                        		CheckFileExists = true,
			                                        		CheckPathExists = true,
			                                        		Multiselect = false,
															InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
															Filter = "Pipeline Files|*.pipelineschedule;*.pipelinetrigger;*.pipelinelog;*.pipelineprint;*.pipelinecontrolledplayout"
			                                        	};
			// ShowDialog returns a nullable bool, so comparing it with true treats both cancel and
			// null as no choice.
			if (dialog.ShowDialog() == true)
			{
				OnUpdateVideoItemDocument(dialog.FileName);
			}
		}

		void OnUpdateVideoItemDocument(string filePath)
		{
			var vm = DataContext as VideoWallItemViewModel;
			// Without a view model no event is raised, so the selected file is ignored.
			if (vm != null)
			{
				RaiseEvent(new UpdateVideoItemDocumentArgs(vm, filePath));
			}

		}
	}
}
