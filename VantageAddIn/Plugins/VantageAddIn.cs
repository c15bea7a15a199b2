/*
 * Submits clips that a pipeline engine has written to a workflow on a Vantage domain. The host
 * finds the class through its MEF export, reads its identity, icon and settings, and passes engine
 * events to PublishEvent. The settings object starts with the default parameters, and the view
 * model reads and writes it. The view model supplies the selected workflow and the SDK client that
 * sends the job. PublishEvent and GetSettingsEditor share that one view model, and Dispose
 * releases it.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.IO;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Obratia.Soa.Application.Pipeline.Contracts;
    using Obratia.Soa.Application.Pipeline.Plugins.Model;
    using Obratia.Soa.Application.Pipeline.Plugins.View;
    using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Add-in that submits each written clip to the selected workflow of a Vantage domain.
    /// </summary>
    [Export(typeof(IPipelineControlPlugin))]
    public class VantageAddIn : IPipelineControlPlugin, IDisposable
    {
        private readonly string pluginName = "Vantage";

        private readonly Version version = new Version(2, 0, 0);

        private readonly List<Label> metadataLabels = new List<Label>();

        private ImageBrush smallIcon;

        /// <summary>
        /// Created on the first PublishEvent, or replaced by each GetSettingsEditor call.
        /// </summary>
        private VantageAddInViewModel viewModel;

        private Vocabulary.Publish settings = new Vocabulary.Publish();

        public VantageAddIn()
        {
            // The GDI bitmap becomes a WPF BitmapSource once. Freezing the brush makes it
            // read-only, so it can be shared across threads, including the UI thread.
            Bitmap bitmap = Properties.Resources.VantageIcon;
            BitmapSource bs = Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            smallIcon = new ImageBrush(bs);
            smallIcon.Freeze();

            // The settings carry the same Guid that ID returns and start out holding the default
            // parameters.
            this.settings.Identifier = Vocabulary.Publish.Vantage;
            foreach (Parameter parameter in DefaultParameters.Parameters)
            {
                this.settings.Parameters.Add(parameter);
            }
        }

        public Guid ID
        {
            get { return Vocabulary.Publish.Vantage; }
        }

        public string Name
        {
            get { return this.pluginName; }
        }

        public Version Version
        {
            get { return this.version; }
        }

        public bool CanExecute(Version pipelineVersion)
        {
            return true;
        }

        /// <summary>
        /// Tifo containers submit when the writer opens, every other container when it closes. The
        /// job gets the workflow's variables as the service states them.
        /// </summary>
        public void PublishEvent(EngineEventArgs args)
        {
            // The view model is built lazily from the current Settings, so events can be handled
            // before any editor opens. After GetSettingsEditor runs, this method uses the view
            // model built there.
            if (viewModel == null)
            {
                viewModel = new VantageAddInViewModel(Settings);
            }

            VocabularyClipEventArgs clipArgs = args as VocabularyClipEventArgs;
            if (clipArgs == null)
            {
                return;
            }

            WriterEventArgs writerEventArgs = clipArgs.EngineEventArgs as WriterEventArgs;
            bool isTifo = clipArgs.Engine.Container is TifoContainer;
            // Only two cases pass: an open event on a Tifo container, or a close event on any
            // other container. For example, a close event on a Tifo container fails both tests and
            // returns, and a non-writer event (null here) also returns.
            if (!(writerEventArgs is WriterOpenEventArgs && isTifo) && !(writerEventArgs is WriterCloseEventArgs && !isTifo))
            {
                return;
            }

            try
            {
                Workflow workflow = viewModel.WorkflowsViewModel.SelectedWorkflow;
                // With no workflow selected, the clip is skipped silently and no exception is
                // raised.
                if (workflow == null)
                {
                    return;
                }

                // A job folder with a value replaces the clip path; the title comes from the clip.
                string filePath = clipArgs.ClipBase.Path;
                Parameter jobFilePath = settings.GetParameter(ParameterIDs.JobFilePath);
                if (jobFilePath.HasValue)
                {
                    // The job title still comes from the clip path. For example, a clip at
                    // D:\clips\take1.mov gives the title take1 even when a folder is configured.
                    filePath = jobFilePath.Value as String;
                }

                // The workflow's variable requirements are fetched again for every clip and sent
                // back unchanged, so each submission makes two SDK calls.
                viewModel.Sdk.Submit(workflow.Identifier, filePath, viewModel.Sdk.GetWorkflowVariables(workflow.Identifier), Path.GetFileNameWithoutExtension(clipArgs.ClipBase.Path));
            }
            catch (Exception ex)
            {
                // Any failure in the try block is rethrown as a PublishEventException. Its message
                // comes from SdkErrorTable, and the original exception is kept as the inner
                // exception.
                throw new PublishEventException(SdkErrorTable.GetErrorMessage(ex), ex);
            }
        }

        public List<Label> CustomMetadata
        {
            get { return this.metadataLabels; }
        }

        public System.Windows.Media.Brush SmallIcon
        {
            get { return smallIcon; }
        }

        public FrameworkElement GetSettingsEditor(Vocabulary.Publish settings)
        {
            // Each call replaces the view model that PublishEvent uses with one built on the given
            // settings.
            this.viewModel = new VantageAddInViewModel(settings);
            return new VantageAddInView { DataContext = this.viewModel };
        }

        public Vocabulary.Publish Settings
        {
            get { return this.settings; }
            set { this.settings = value; }
        }

        public void Dispose()
        {
            // The view model is null if neither PublishEvent nor GetSettingsEditor has run.
            if (viewModel != null)
            {
                viewModel.Dispose();
            }
        }
    }
}
