/*
 * Pipeline plugin, exported through MEF as IPipelineControlPlugin, that copies an Avid MXF clip's
 * media files and its AAF file to configured folders when the clip writer closes. PublishEvent
 * filters engine events. AafCopyFile and MxfCopyFile read the target folder, timestamp and
 * collision settings from the Publish settings, falling back to DefaultParameters. They then hand
 * each file to an AvidMxfCopyFileAction, which copies in the background. The settings start from
 * the defaults and can be replaced by the host or edited through the control that
 * GetSettingsEditor returns.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using System.Xml.Linq;
	using Obratia.Soa.Application.Pipeline.Contracts;
	using Obratia.Soa.Application.Pipeline.Properties;
	using Obratia.Soa.Application.Pipeline.Vocabulary;
	using Obratia.Soa.Pipeline;
	using Obratia.Soa.Vocabulary;

	[Export(typeof(IPipelineControlPlugin))]
	public class AvidMxfCopyFileAddIn : IPipelineControlPlugin, IDisposable
	{
		private readonly string pluginName = "Avid Mxf Copy File";
		private readonly Version version = new Version(2, 0, 0);
		private readonly List<XDocument> metadataLabels = new List<XDocument>();
		private Obratia.Soa.Application.Pipeline.Vocabulary.Publish settings = new Obratia.Soa.Application.Pipeline.Vocabulary.Publish();
		private ImageBrush smallIcon;

		/// <summary>
		/// The resource bitmap is turned into a WPF BitmapSource through a GDI handle. Freezing the
		/// brush makes it read-only, so it can be shared across threads.
		/// </summary>
		public AvidMxfCopyFileAddIn()
		{
			System.Drawing.Bitmap smallIconBitmap = Resources.AvidMxfCopyFileIcon;
			BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(smallIconBitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			smallIcon = new ImageBrush(bitmapSource);
			smallIcon.Freeze();
			InitializeSettings();
		}

		private void InitializeSettings()
		{
			settings.Identifier = Obratia.Soa.Application.Pipeline.Vocabulary.Publish.AvidMxfCopyFile;

			foreach (Parameter parameter in DefaultParameters.Parameters)
			{
				settings.Parameters.Add(parameter);
			}
		}

		/// <summary>
		/// Each setting is looked up by its ParameterIDs GUID, and a missing parameter uses the
		/// DefaultParameters value. The collision setting is stored as an int and cast to
		/// FileAlreadyExistsAction. Constructor errors, such as a missing target folder, are thrown
		/// to the caller; the copy itself runs later on the worker.
		/// </summary>
		private void AafCopyFile(string filePath)
		{
			string sourceFileName = Path.GetFileName(filePath);

			Parameter parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.AafCopyFilePath);
			string targetDirectory = parameter != null ? (string)parameter.Value : DefaultParameters.AafCopyFilePath;

			AvidMxfCopyFileAction copyFile = new AvidMxfCopyFileAction(filePath, targetDirectory);

			parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.AppendDateAndTimeToFile);
			copyFile.AppendDateAndTime = parameter != null ? (bool)parameter.Value : DefaultParameters.AppendDateAndTime;

			parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.FileAlreadyExists);
			copyFile.FileExistsAction = parameter != null ? (FileAlreadyExistsAction)(int)parameter.Value : DefaultParameters.FileAlreadyExistsAction;

			Trace.WriteLineIf(AvidMxfCopyFileAddin.TraceInfo, string.Format("AvidMxfCopyFileAddIn: Copying aaf file) - {0}", filePath));
			copyFile.AsyncAvidMxfCopyFile();
		}

		/// <summary>
		/// Works like AafCopyFile but uses the MXF target folder; it is called once per media file.
		/// </summary>
		private void MxfCopyFile(string filePath)
		{
			string sourceFileName = Path.GetFileName(filePath);

			Parameter parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.MxfCopyFilePath);
			string targetDirectory = parameter != null ? (string)parameter.Value : DefaultParameters.MxfCopyFilePath;

			AvidMxfCopyFileAction copyFile = new AvidMxfCopyFileAction(filePath, targetDirectory);

			parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.AppendDateAndTimeToFile);
			copyFile.AppendDateAndTime = parameter != null ? (bool)parameter.Value : DefaultParameters.AppendDateAndTime;

			parameter = settings.Parameters.FirstOrDefault(p => p.Identifier == ParameterIDs.FileAlreadyExists);
			copyFile.FileExistsAction = parameter != null ? (FileAlreadyExistsAction)(int)parameter.Value : DefaultParameters.FileAlreadyExistsAction;

			Trace.WriteLineIf(AvidMxfCopyFileAddin.TraceInfo, string.Format("AvidMxfCopyFileAddIn: Copying mxf files) - {0}", filePath));
			copyFile.AsyncAvidMxfCopyFile();
		}

		public Guid ID
		{
			get { return Obratia.Soa.Application.Pipeline.Vocabulary.Publish.AvidMxfCopyFile; }
		}

		/// <summary>
		/// Binds the editor to the Publish object passed in, not to this plugin's own settings
		/// field.
		/// </summary>
		public FrameworkElement GetSettingsEditor(Obratia.Soa.Application.Pipeline.Vocabulary.Publish settings)
		{
			SettingsViewModel settingsViewModel = new SettingsViewModel(settings);
			AvidMxfCopyFileAddInConfig configUserControl = new AvidMxfCopyFileAddInConfig() { DataContext = settingsViewModel };
			return configUserControl;
		}

		/// <summary>
		/// Acts only on clip events from an MxfAvidContainer engine whose inner event is a
		/// WriterCloseEventArgs; every other event returns without doing any work.
		/// </summary>
		public void PublishEvent(EngineEventArgs args)
		{
			VocabularyClipEventArgs clipEventArgs = args as VocabularyClipEventArgs;
			if (clipEventArgs == null)
			{
				return;
			}

			MxfAvidContainer avidContainer = clipEventArgs.Engine.Container as MxfAvidContainer;
			if (avidContainer == null)
			{
				return;
			}

			WriterCloseEventArgs writerCloseEventArgs = clipEventArgs.EngineEventArgs as WriterCloseEventArgs;
			if (writerCloseEventArgs != null)
			{
				try
				{
					// Directory.GetFiles prefixes each hit with the searched folder, so for an
					// absolute folder Path.Combine returns the hit unchanged. With no .aaf file
					// the name is null and Combine throws; the empty catch swallows that and any
					// AAF copy error, so the MXF copies still run.
					string aafFileName = Directory.GetFiles(clipEventArgs.Path, "*.aaf").FirstOrDefault();
					AafCopyFile(Path.Combine(clipEventArgs.Path, aafFileName));
				}
				catch (Exception)
				{
				}

				if (clipEventArgs.MediaFilePaths != null)
				{
					// Unlike the AAF copy, an exception from MxfCopyFile here leaves PublishEvent
					// and skips the remaining media files.
					foreach (string videoFilePath in clipEventArgs.MediaFilePaths)
					{
						MxfCopyFile(videoFilePath);
					}
				}
			}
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
			get { return null; }
		}

		public Obratia.Soa.Application.Pipeline.Vocabulary.Publish Settings
		{
			get { return settings; }
			// A null value is ignored, so settings is never null.
			set
			{
				if(value != null) 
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
			smallIcon = null;
		}
	}
}
