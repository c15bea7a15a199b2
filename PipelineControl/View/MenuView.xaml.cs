/*
 * Wires the application's main menu to its view model in code. Each menu item's Command, and for a
 * few items IsChecked, IsEnabled or Visibility, is bound by property path to the inherited
 * DataContext. The device menu items all bind to one shared command and differ only in the
 * PlaybackEngineAndDeckCommand value set as their CommandParameter. Recent documents are generated
 * from the RecentDocuments collection, and once their containers exist a handler binds each one to
 * OpenDocumentCommand with the entry itself as parameter. A misspelled path does not throw: WPF
 * leaves the property unset and traces a binding error.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.View
{
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Data;

    using static Obratia.Soa.Application.Pipeline.Model.DocumentModel;
    using Obratia.Soa.Application.Pipeline.ViewModel;

    public partial class MenuView : BaseView
    {
        #region Constructor(s)

        public MenuView()
        {
            InitializeComponent();
            // String paths resolve against whatever DataContext this view inherits, so these
            // bindings can be attached before the view model exists and pick it up once it is set.
            NewScheduleDocument.SetBinding(MenuItem.CommandProperty, "NewScheduleDocumentCommand");
            NewLogDocument.SetBinding(MenuItem.CommandProperty, "NewLogDocumentCommand");
            NewTriggerDocument.SetBinding(MenuItem.CommandProperty, "NewTriggerDocumentCommand");
            NewPrintDocument.SetBinding(MenuItem.CommandProperty, "NewPrintDocumentCommand");
            NewControlledPlayoutDocument.SetBinding(MenuItem.CommandProperty, "NewControlledPlayoutDocumentCommand");
            NewTestSetDocument.SetBinding(MenuItem.CommandProperty, "NewTestSetDocumentCommand");
			// BooleanToVisibilityConverter collapses the test-set item whenever IsSecretRevealed
			// is false, while its command binding stays in place.
			NewTestSetDocument.SetBinding(MenuItem.VisibilityProperty, new Binding("IsSecretRevealed") { Converter = new BooleanToVisibilityConverter()});
			
            Open.SetBinding(MenuItem.CommandProperty, "OpenDocumentCommand");
            Close.SetBinding(MenuItem.CommandProperty, "CloseDocumentCommand");
            Save.SetBinding(MenuItem.CommandProperty, "SaveDocumentCommand");
            SaveAs.SetBinding(MenuItem.CommandProperty, "SaveAsDocumentCommand");
            SaveAll.SetBinding(MenuItem.CommandProperty, "SaveAllDocumentsCommand");
            SaveSettingsAsTemplate.SetBinding(MenuItem.CommandProperty, "SaveSettingsAsTemplateCommand");
            ClearTemplate.SetBinding(MenuItem.CommandProperty, "ClearTemplateCommand");

            ExportFinalCutProXML.SetBinding(MenuItem.CommandProperty, "ExportFinalCutProXMLCommand");
            ExportPipelineEDL.SetBinding(MenuItem.CommandProperty, "ExportPipelineEDLCommand");
            ImportFinalCutProXML.SetBinding(MenuItem.CommandProperty, "ImportFinalCutProXMLCommand");
            ImportPipelineEDL.SetBinding(MenuItem.CommandProperty, "ImportPipelineEDLCommand");

            Exit.SetBinding(MenuItem.CommandProperty, "CloseCommand");

            Options.SetBinding(MenuItem.CommandProperty, "OptionsCommand");
            VideoWall.SetBinding(MenuItem.CommandProperty, "VideoWallCommand");
            LabelEditor.SetBinding(MenuItem.CommandProperty, "LabelEditorCommand");

            // Clip Menu
            NewClip.SetBinding(MenuItem.CommandProperty, "NewClipCommand");
            // The parameter is set to null explicitly, so NewClipCommand is invoked with no
            // argument, unlike the device items below.
            NewClip.CommandParameter = null;
            DeleteClip.SetBinding(MenuItem.CommandProperty, "DeleteClipCommand");
            EditClip.SetBinding(MenuItem.CommandProperty, "EditClipCommand");
            PlayClip.SetBinding(MenuItem.CommandProperty, "PlayClipCommand");

            // The path goes through CurrentDocumentViewModel, so the check mark follows whichever
            // document is current, provided the view models raise change notification.
            Preview.SetBinding(MenuItem.IsCheckedProperty, new Binding("CurrentDocumentViewModel.IsPreviewing"));
            // These items carry no command and so have no CanExecute, which is why their enabled
            // state comes from the current document object through NullToBoolConverter.
            Preview.SetBinding(MenuItem.IsEnabledProperty, new Binding("CurrentDocumentViewModel") { Converter = new NullToBoolConverter() });
            Active.SetBinding(MenuItem.IsCheckedProperty, new Binding("CurrentDocumentViewModel.Activated"));
            Active.SetBinding(MenuItem.IsEnabledProperty, new Binding("CurrentDocumentViewModel") { Converter = new NullToBoolConverter() });
            
            QuickMark.SetBinding(MenuItem.CommandProperty, new Binding("QuickMarkCommand"));
            MarkInClip.SetBinding(MenuItem.CommandProperty, new Binding("ClipSetMarkInCommand"));
            MarkOutClip.SetBinding(MenuItem.CommandProperty, new Binding("ClipSetMarkOutCommand"));
            GoToMarkIn.SetBinding(MenuItem.CommandProperty, new Binding("ClipGoToMarkInCommand"));
            GoToMarkOut.SetBinding(MenuItem.CommandProperty, new Binding("ClipGoToMarkOutCommand"));
            LogClip.SetBinding(MenuItem.CommandProperty, new Binding("LogClipCommand"));

            // Device Menu
            DeviceStop.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceStop.CommandParameter = PlaybackEngineAndDeckCommand.Stop;
            DevicePlay.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DevicePlay.CommandParameter = PlaybackEngineAndDeckCommand.Play;
            DeviceRewind.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceRewind.CommandParameter = PlaybackEngineAndDeckCommand.Rewind;
            DeviceFastForward.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceFastForward.CommandParameter = PlaybackEngineAndDeckCommand.FastForward;
            DeviceGoToStart.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceGoToStart.CommandParameter = PlaybackEngineAndDeckCommand.GoToStart;
            DeviceGoToEnd.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceGoToEnd.CommandParameter = PlaybackEngineAndDeckCommand.GoToEnd;
            DeviceStepBackward.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceStepBackward.CommandParameter = PlaybackEngineAndDeckCommand.StepBackward;
            DeviceStepForward.SetBinding(MenuItem.CommandProperty, new Binding("SendDeviceCommandCommand"));
            DeviceStepForward.CommandParameter = PlaybackEngineAndDeckCommand.StepForward;

			// Help Menu
			About.SetBinding(MenuItem.CommandProperty, "AboutCommand");
			UserGuide.SetBinding(MenuItem.CommandProperty, "ShowUserGuideCommand");
			GatherSupportInfo.SetBinding(MenuItem.CommandProperty, "GatherSupportInfoCommand");

			// The items are data from RecentDocuments, so their MenuItem containers are created
			// later by the generator and cannot be bound here; the StatusChanged handler binds
			// them after generation.
			RecentDocuments.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RecentDocuments"));
            RecentDocuments.ItemContainerGenerator.StatusChanged += OnRecentDocumentsContainerGeneratorStatusChanged;
        }

        /// <summary>
        /// This handler runs on every generator status change but acts only at ContainersGenerated,
        /// when ContainerFromItem can return the MenuItem for each entry.
        /// </summary>
        private void OnRecentDocumentsContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            var generator = RecentDocuments.ItemContainerGenerator;
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                foreach (var item in RecentDocuments.Items)
                {
                    MenuItem mi = generator.ContainerFromItem(item) as MenuItem;
                    // Containers that already carry a command binding are skipped, so a later
                    // generation pass binds only new containers.
                    if (mi.GetBindingExpression(MenuItem.CommandProperty) == null)
                    {
                        var binding = new Binding("OpenDocumentCommand");
                        // The source is the DataContext object at the moment this runs, so the
                        // command comes from that view model and does not follow later DataContext
                        // changes.
                        binding.Source = DataContext;
                        mi.SetBinding(MenuItem.CommandProperty, binding);

                        var cpBinding = new Binding();
                        cpBinding.Source = item as string;
                        mi.SetBinding(MenuItem.CommandParameterProperty, cpBinding);

                        // A binding with no path yields its source itself, so OpenDocumentCommand
                        // receives the recent-document entry as its parameter.
                        var parentBinding = new Binding();
                        parentBinding.Source = item;
                        mi.SetBinding(MenuItem.CommandParameterProperty, parentBinding);
                    }
                }
            }
        }

        #endregion
    }
}
