/*
 * Exports a pipeline plugin that copies the file of each closed clip writer into a chosen folder.
 * The constructor builds the icon brush and fills a CopyFile settings node with the default
 * parameters, and the host may later replace that node. PublishEvent reads the folder, the
 * existing-file action and the timestamp flag through GetValue, which falls back to the defaults,
 * and then hands the copy to FileCopier on a thread-pool thread. GetSettingsEditor pairs the
 * settings control with a view model over whatever node it is given.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Obratia.Soa.Application.Pipeline.Contracts;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Copies each written clip into a folder; the host finds it through the MEF export.
    /// </summary>
    [Export(typeof(IPipelineControlPlugin))]
    public class FileCopyAddIn : IPipelineControlPlugin, IDisposable
    {
        private readonly string pluginName = "Copy File";
        private readonly Version version = new Version(2, 0, 0);
        private Publish settings = new Publish();
        private ImageBrush smallIcon;

        public FileCopyAddIn()
        {
            System.Drawing.Bitmap bitmap = Properties.Resources.FileCopyIcon;
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            smallIcon = new ImageBrush(bitmapSource);
            // Freezing makes the brush read-only, so threads other than the one that created it
            // can use it.
            smallIcon.Freeze();

            settings.Identifier = Publish.CopyFile;
            foreach (Parameter parameter in DefaultParameters.Parameters)
            {
                settings.Parameters.Add(parameter);
            }
        }

        public Guid ID
        {
            get { return Publish.CopyFile; }
        }

        /// <summary>
        /// When a writer closes, the clip's file is copied on a pool thread with the settings read
        /// now; a failed copy is traced.
        /// </summary>
        public void PublishEvent(EngineEventArgs args)
        {
            VocabularyClipEventArgs clipArgs = args as VocabularyClipEventArgs;
            // Only clip events that wrap a writer close pass; every other event returns at once.
            if (clipArgs == null || !(clipArgs.EngineEventArgs is WriterCloseEventArgs))
            {
                return;
            }

            string sourcePath = clipArgs.Path;
            // The values are read before queuing, so the copy uses them as they stand now. The
            // casts need a boxed string, int and bool, and any other stored type throws here
            // rather than inside the traced work item.
            string folder = (string)GetValue(ParameterIDs.CopyFilePath);
            FileAlreadyExistsAction action = (FileAlreadyExistsAction)(int)GetValue(ParameterIDs.FileAlreadyExists);
            bool appendDateAndTime = (bool)GetValue(ParameterIDs.AppendDateAndTimeToFile);
            ThreadPool.QueueUserWorkItem(state =>
            {
                // An exception escaping a thread-pool work item would end the process, so it is
                // caught here; only its message is traced, and the returned path is discarded.
                try
                {
                    FileCopier.Copy(sourcePath, folder, action, appendDateAndTime);
                }
                catch (Exception exception)
                {
                    Trace.TraceError("FileCopyAddIn Error: {0}", exception.Message);
                }
            });
        }

        /// <summary>
        /// The stored value, or the default when the settings lack the parameter.
        /// </summary>
        private object GetValue(Guid identifier)
        {
            // The stored parameter wins over the default. First throws when neither list holds the
            // identifier.
            Parameter parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == identifier) ?? DefaultParameters.Parameters.First(p => p.Identifier == identifier);
            return parameter.Value;
        }

        public FrameworkElement GetSettingsEditor(Publish settings)
        {
            // The editor works on the node passed in, not on this plugin's own settings field.
            return new FileCopySettingsControl() { DataContext = new SettingsViewModel(settings) };
        }

        public bool CanExecute(Version pipelineVersion)
        {
            return true;
        }

        public Brush SmallIcon
        {
            get { return smallIcon; }
        }

        public List<Label> CustomMetadata
        {
            // The plugin adds no custom metadata labels.
            get { return null; }
        }

        public Publish Settings
        {
            get { return settings; }
            set
            {
                // A null value is ignored, and the previous settings are kept.
                if (value != null)
                {
                    settings = value;
                }
            }
        }

        public string Name
        {
            get { return pluginName; }
        }

        public Version Version
        {
            get { return version; }
        }

        public void Dispose()
        {
            // Disposal only drops the brush reference.
            smallIcon = null;
        }
    }
}
