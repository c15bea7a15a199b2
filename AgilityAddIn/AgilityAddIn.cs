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
    using Plugins.AgilitySoapSdk;
    using Plugins.ViewModel;
    using Obratia.Soa.Application.Pipeline.Contracts;
    using Obratia.Soa.Application.Pipeline.Plugins.View;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Add-in for performing Agility related functions.
    /// </summary>
    [Export(typeof(IPipelineControlPlugin))]
    public class AgilityAddIn : IPipelineControlPlugin, IDisposable
    {
        /// <summary>
        /// The plugin name.
        /// </summary>
        private readonly string pluginName = "Agility";

        /// <summary>
        /// The pipeline version
        /// </summary>
        private readonly Version pipelineVersion = new Version(2, 6, 0);

        private ImageBrush smallIcon;

        /// <summary>
        /// The metadata labels.
        /// </summary>
        private readonly List<Label> metadataLabels = new List<Label>();

        /// <summary>
        /// Created on the first PublishEvent, or replaced by each GetSettingsEditor call.
        /// PublishEvent reads the selected profile and the SDK client from it.
        /// </summary>
        private AgilityAddInViewModel viewModel;

        /// <summary>
        /// The settings.
        /// </summary>
        private Vocabulary.Publish settings = new Vocabulary.Publish();

        /// <summary>
        /// Initializes a new instance of the <see cref="AgilityAddIn"/> class.
        /// </summary>
        public AgilityAddIn()
        {
            Bitmap bitmap = Properties.Resources.AgilityIcon;
            // Converts the GDI+ resource bitmap into a WPF BitmapSource so that it can back an
            // ImageBrush.
            BitmapSource bs = Imaging.CreateBitmapSourceFromHBitmap(
                    bitmap.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            smallIcon = new ImageBrush(bs);
            // A frozen brush is read-only, so it can be handed to the host and used from threads
            // other than the one that built it.
            smallIcon.Freeze();

            InitializeSettings();
        }

        ///<summary>
        /// Finalizer calls Dispose.
        ///</summary>
        ~AgilityAddIn()
        {
            Dispose();
        }

        #region IPipelineControlPlugin Members

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public Guid ID
        {
            get
            {
                return Vocabulary.Publish.Agility;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.pluginName;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public Version Version
        {
            get
            {
                return this.pipelineVersion;
            }
        }

        /// <summary>
        /// Determines whether this instance [can execute] for the specified pipeline version.
        /// </summary>
        /// <param name="pipelineVersion">The pipeline version.</param>
        /// <returns>True if plugin can execute False in the other case.</returns>
        public bool CanExecute(Version pipelineVersion)
        {
            // The version is scored as Major*100 + Minor*10, and Build and Revision are ignored.
            // For example, 2.6 scores 260 and passes, while 2.4 scores 240 and fails.
            const int minPipelineVersion = 250;
            int currentPipelineVersion = (pipelineVersion.Major * 100) + (pipelineVersion.Minor * 10);
            return currentPipelineVersion >= minPipelineVersion;
        }

        /// <summary>
        /// Publishes the event.
        /// </summary>
        /// <param name="args">The <see cref="Obratia.Soa.Pipeline.EngineEventArgs"/> instance containing the event data.</param>
        public void PublishEvent(EngineEventArgs args)
        {
            // The view model must exist before CanSubmitJobToSdkService runs, because that method
            // reads its selected profile. If no settings editor has been opened, the view model is
            // built from the current Settings.
            if (viewModel == null)
            {
                viewModel = new AgilityAddInViewModel(Settings);
            }

            // Events of any other type give null here and submit nothing.
            VocabularyClipEventArgs clipArgs = args as VocabularyClipEventArgs;
            if (CanSubmitJobToSdkService(clipArgs))
            {
                string fullFilePath = clipArgs.ClipBase.Path;

                // GetParameter adds this parameter if it is missing. A JobFilePath that has a
                // value replaces the clip path as the source media, but the title still comes from
                // the clip path.
                Parameter jobFilePath = settings.GetParameter(ParameterIDs.JobFilePath);
                if (jobFilePath != null && jobFilePath.HasValue)
                {
                    fullFilePath = jobFilePath.Value as String;
                }

                BasicJob job = new BasicJob
                {
                    SourceMedia = fullFilePath,
                    Title = Path.GetFileNameWithoutExtension(clipArgs.ClipBase.Path),
                    Author = "Pipeline Control",
                    Copyright = "Obratia, Inc.",
                    JobProfile = viewModel.ProfilesViewModel.SelectedProfile.JobName,
                };

                JobSubmitStatus[] jobSubmitResult = null;
                try
                {
                    // Only the first status entry is inspected. A null or empty result counts as
                    // success.
                    jobSubmitResult = viewModel.Sdk.SubmitBasicJob(job);

                    if (jobSubmitResult != null && jobSubmitResult.Length > 0 && !String.IsNullOrEmpty(jobSubmitResult[0].ExceptionText))
                    {
                        throw new PublishEventException(String.Format("Agility Plugin Error: {0}", jobSubmitResult[0].ExceptionText));
                    }
                }
                catch (PublishEventException)
                {
                    // Rethrown as is, so that an error reported by the service is not wrapped a
                    // second time.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, including a connection failure, is wrapped with its
                    // message and kept as the inner exception.
                    throw new PublishEventException(String.Format("Agility Plugin Error: {0}", ex.Message), ex);
                }
            }
        }

        /// <summary>
        /// Gets the custom metadata.
        /// </summary>
        /// <value>The custom metadata.</value>
        public List<Label> CustomMetadata
        {
            get
            {
                return this.metadataLabels;
            }
        }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <value>The small icon.</value>
        public System.Windows.Media.Brush SmallIcon
        {
            get
            {
                return smallIcon;
            }
        }

        /// <summary>
        /// Gets the settings editor.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>FrameworkElement element.</returns>
        public System.Windows.FrameworkElement GetSettingsEditor(Vocabulary.Publish settings)
        {
            // Each call replaces the view model, so later events use the profile selected in the
            // most recently opened editor.
            this.viewModel = new AgilityAddInViewModel(settings);
            AgilityAddInView view = new AgilityAddInView
            {
                DataContext = this.viewModel,
            };

            return view;
        }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>Settings.</value>
        public Vocabulary.Publish Settings
        {
            get
            {
                return this.settings;
            }

            set
            {
                // A view model that already exists keeps the settings it was built with.
                this.settings = value;
            }
        }

        #endregion

        /// <summary>
        /// Check if plugin should submit job to agility sdk service.
        /// </summary>
        /// <param name="clipArgs">The clipArgs.</param>
        /// <returns>True if can submit job to sdk service, false in other case.</returns>
        private bool CanSubmitJobToSdkService(VocabularyClipEventArgs clipArgs)
        {
            bool canSubmitJobToSdkService = false;
            // Without a selected profile, no job is sent.
            if (clipArgs != null && viewModel.ProfilesViewModel.SelectedProfile != null)
            {
                var writerEventArgs = clipArgs.EngineEventArgs as WriterEventArgs;
                // Tifo containers submit when the writer opens, and every other container submits
                // when the writer closes. Any other writer event, or an event that is not a writer
                // event, submits nothing.
                if (writerEventArgs is WriterOpenEventArgs && clipArgs.Engine.Container is TifoContainer)
                {
                    canSubmitJobToSdkService = true;
                }
                else if (writerEventArgs is WriterCloseEventArgs && !(clipArgs.Engine.Container is TifoContainer))
                {
                    canSubmitJobToSdkService = true;
                }
            }

            return canSubmitJobToSdkService;
        }

        /// <summary>
        /// Initialize plugin settings.
        /// </summary>
        private void InitializeSettings()
        {
            // Runs from the constructor, so the identifier and every default parameter are in
            // place before the host first reads Settings.
            this.settings.Identifier = Vocabulary.Publish.Agility;

            foreach (Parameter parameter in DefaultParameters.Parameters)
            {
                this.settings.Parameters.Add(parameter);
            }
        }

        #region IDisposable members

        /// <summary>
        /// Must dispose all system resources.
        /// </summary>
        public void Dispose()
        {
            if (viewModel != null)
            {
                viewModel.Dispose();
            }

            // Stops the finalizer from calling Dispose again after an explicit call.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
