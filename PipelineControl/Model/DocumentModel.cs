using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Container = Obratia.Soa.Pipeline.Container;
using ErrorEventArgs = Obratia.Soa.Pipeline.ErrorEventArgs;
using E = Obratia.Soa.Application.Pipeline.AvidInterplayAssets;
using F = Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure;

namespace Obratia.Soa.Application.Pipeline.Model
{
	/// <summary>
	/// Glue between a vocabulary document and its engine: builds the engine's presentation and
	/// container from the document, starts preview, turns the engine's frames into a preview
	/// image, levels and deck status, sends deck commands, keeps the document's clips in step
	/// with the engine's and hands the engine's events to the document's publish plug-in.
	/// </summary>
	public abstract class DocumentModel : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// The transport commands of the video monitor: they go to the playout engine when it
		/// plays a document, else to the deck on the device's RS-422 port.
		/// </summary>
		public enum PlaybackEngineAndDeckCommand
		{
			Stop,
			Play,
			Pause,
			TogglePlay,
			Rewind,
			FastForward,
			Shuttle,
			StepForward,
			StepBackward,
			GoToStart,
			GoToEnd,
			GoToFrame,
			GoToTimeCode
		}

		protected DocumentModel(DocumentBase document, Engine engine, MainModel mainModel)
		{
			this.document = document;
			this.engine = engine;
			this.mainModel = mainModel;

			presentation = CreatePresentation();
			container = CreateContainer();

			document.PropertyChanged += document_PropertyChanged;
			engine.StateChanged += OnEngineStateChanged;
			engine.SessionEvent += OnEngineSessionEvent;
			engine.SessionError += OnEngineSessionError;
			engine.FrameReceived += engine_FrameReceived;
			engine.FrameSent += engine_FrameSent;
		}

		#region Document
		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<ErrorEventArgs> ErrorOccurred;

		public event EventHandler ImageSourceChanged;

		public DocumentBase Document
		{
			get { return document; }
		}

		public string Path
		{
			get { return path; }
			set
			{
				path = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Path"));
			}
		}

		public bool IsDirty
		{
			get { return isDirty; }
			set
			{
				if (isDirty != value)
				{
					isDirty = value;
					OnPropertyChanged(new PropertyChangedEventArgs("IsDirty"));
				}
			}
		}

		/// <summary>
		/// The document clip of each engine clip, by the engine clip's identifier.
		/// </summary>
		public Dictionary<Guid, ClipBase> ClipDictionary
		{
			get { return clipDictionary; }
		}

		/// <summary>
		/// The document's default labels; GenerateDefaultMetadataLabels adds the label files'.
		/// </summary>
		public IEnumerable<Label> DefaultMetadataLabels
		{
			get { return document.DefaultLabels; }
		}

		/// <summary>
		/// Whether the document's clips use drop-frame time code, or null without clips.
		/// </summary>
		public bool? IsDocumentDropFrame
		{
			get
			{
				ClipBase clip = document.Clips.FirstOrDefault(c => c.Start != null && c.Start.Value != null);
				return clip == null ? (bool?)null : clip.Start.Value.DropFrame;
			}
		}

		/// <summary>
		/// Drop frame is the usual time code at the NTSC rates (29.97, 59.94).
		/// </summary>
		public bool IsDropFrameSuggested
		{
			get
			{
				double rate = presentation.FrameRate;
				return Math.Round(rate) % 30 == 0 && Math.Abs(rate * 1001 - Math.Round(rate) * 1000) < 1;
			}
		}

		/// <summary>
		/// A model for the document file, chosen by its extension; the model takes the path.
		/// </summary>
		public static DocumentModel Deserialize(string filePath, MainModel mainModel)
		{
			if (!System.IO.File.Exists(filePath))
			{
				throw new FileNotFoundException("The document does not exist.", filePath);
			}

			DocumentModel model = new DocumentModelDeserializer().Deserialize(filePath, mainModel);
			if (model != null)
			{
				model.Path = filePath;
			}
			return model;
		}

		/// <summary>
		/// Adds to the document's default labels the label files' labels it lacks.
		/// </summary>
		public void GenerateDefaultMetadataLabels()
		{
			if (document.DefaultLabels == null)
			{
				document.DefaultLabels = new List<Label>();
			}

			foreach (string labelFile in mainModel.labelFiles)
			{
				Label label = Obratia.Soa.Vocabulary.Document.Deserialize(typeof(Label), new FileInfo(labelFile)) as Label;
				if (label != null && !document.DefaultLabels.Any(l => l.Identifier == label.Identifier))
				{
					document.DefaultLabels.Add(label);
				}
			}
			OnPropertyChanged(new PropertyChangedEventArgs("DefaultMetadataLabels"));
		}

		/// <summary>
		/// The default labels are edited in place; the document now differs from its file.
		/// </summary>
		public void SaveDefaultMetadataLabels()
		{
			IsDirty = true;
		}

		/// <summary>
		/// The clip's title and creation time, and every label parameter named like a metadata
		/// field (Author, Comment, Copyright, ...), go into the media file's metadata.
		/// </summary>
		public void PopulateMetadataFromClipBase(Metadata metadata, ClipBase clipBase)
		{
			metadata.Title = clipBase.Title;
			metadata.Created = clipBase.CreationDateTime.ToString("s");

			foreach (Label label in clipBase.Labels ?? new List<Label>())
			{
				foreach (Parameter parameter in label.Parameters)
				{
					PropertyInfo field = typeof(Metadata).GetProperty(parameter.Name ?? string.Empty,
						BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
					if (field != null && field.PropertyType == typeof(string))
					{
						field.SetValue(metadata, parameter.ValueString, null);
					}
				}
			}
		}

		/// <summary>
		/// The clip's tape, or its title for a clip recorded from no tape.
		/// </summary>
		public string GetTapeNameFromClipBase(ClipBase clipBase)
		{
			return string.IsNullOrEmpty(clipBase.Tape) ? clipBase.Title : clipBase.Tape;
		}

		public void FireErrorOccurred(Exception error)
		{
			EventHandler<ErrorEventArgs> handler = ErrorOccurred;
			if (handler != null)
			{
				handler(this, new ErrorEventArgs(error));
			}
		}

		public void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		protected virtual void document_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IsDirty = true;
		}
		#endregion

		#region Presentation and container
		public Presentation Presentation
		{
			get { return presentation; }
		}

		public Container Container
		{
			get { return container; }
		}

		/// <summary>
		/// One of each container the engines write.
		/// </summary>
		public IEnumerable<Container> Containers
		{
			get
			{
				return ContainerTypes.Select(t => (Container)System.Activator.CreateInstance(t)).ToList();
			}
		}

		private static IEnumerable<Type> ContainerTypes
		{
			get
			{
				return typeof(Container).Assembly.GetTypes()
					.Where(t => typeof(Container).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
						&& CollectionIdentifierAttribute.FromType(t) != Guid.Empty);
			}
		}

		public virtual void UpdateVideo(VideoFormat format, VerticalResolution verticalResolution, HorizontalResolution horizontalResolution, double frameRate)
		{
			double oldFrameRate = document.Video.FrameRate;
			document.Video.Format = format;
			document.Video.VerticalResolution = verticalResolution;
			document.Video.HorizontalResolution = horizontalResolution;
			document.Video.FrameRate = frameRate;
			presentation = CreatePresentation();

			if (oldFrameRate != frameRate)
			{
				ChangeFrameRate(oldFrameRate, frameRate);
			}
			OnPropertyChanged(new PropertyChangedEventArgs("Presentation"));
		}

		public virtual void UpdateAudio(AudioFormat format, int channels, int sampleRate)
		{
			document.Audio.Format = format;
			document.Audio.Channels = channels;
			document.Audio.SampleRate = sampleRate;
			presentation = CreatePresentation();
			OnPropertyChanged(new PropertyChangedEventArgs("Presentation"));
		}

		public virtual void UpdateTimeBase(TimeBase timeBase)
		{
			document.TimeBase = timeBase;
			presentation = CreatePresentation();
			OnPropertyChanged(new PropertyChangedEventArgs("Presentation"));
		}

		/// <summary>
		/// Writes into this container from now on; its settings go into the document.
		/// </summary>
		public void UpdateContainer(Container container)
		{
			this.container = container;
			document.Container = container.GetContainer();
			OnPropertyChanged(new PropertyChangedEventArgs("Container"));
		}

		/// <summary>
		/// Called when the document's frame rate changes, so that frame counts can follow.
		/// </summary>
		protected virtual void ChangeFrameRate(double oldFrameRate, double frameRate)
		{
		}

		private Presentation CreatePresentation()
		{
			Vocabulary.Service service = document.Service;
			return new Presentation
			{
				Host = service == null ? null : (service.Port == 0 || service.Port == RtspWebRequest.DefaultPort ? service.Address : service.Address + ":" + service.Port),
				Pipeline = service == null ? null : service.Name,
				TimeBase = document.TimeBase,
				VideoFormat = document.Video.Format,
				HorizontalResolution = document.Video.HorizontalResolution,
				VerticalResolution = document.Video.VerticalResolution,
				FrameRate = document.Video.FrameRate,
				AudioFormat = document.Audio.Format,
				Channels = document.Audio.Channels,
				SampleRate = document.Audio.SampleRate
			};
		}

		/// <summary>
		/// The engine container the document names, with its settings; a document without one
		/// writes QuickTime movies to the default storage folder.
		/// </summary>
		private Container CreateContainer()
		{
			Obratia.Soa.Vocabulary.Container settings = document.Container;
			Container result = null;
			if (settings != null)
			{
				Type type = ContainerTypes.FirstOrDefault(t => CollectionIdentifierAttribute.FromType(t) == settings.Identifier);
				if (type != null)
				{
					result = (Container)System.Activator.CreateInstance(type);
					result.SetContainer(settings);
				}
			}
			if (result == null)
			{
				result = new MovContainer();
			}
			if (string.IsNullOrEmpty(result.Path))
			{
				result.Path = MainModel.OptionsModel.DefaultContainerStoragePath;
			}
			result.FileOptions = MainModel.OptionsModel.FileOptions;
			return result;
		}
		#endregion

		#region Engine
		public CaptureEngine CaptureEngine
		{
			get { return engine as CaptureEngine; }
		}

		public PlayoutEngine PlayoutEngine
		{
			get { return engine as PlayoutEngine; }
		}

		public EngineState EngineState
		{
			get { return engine.State; }
		}

		public EngineOperation EngineOperation
		{
			get { return engine.Operation; }
		}

		/// <summary>
		/// Capturing or playing out.
		/// </summary>
		public bool Activated
		{
			get { return engine.Operation == EngineOperation.Capture || engine.Operation == EngineOperation.Playout; }
		}

		/// <summary>
		/// Previewing, or reviewing a clip (its file is played out and previewed).
		/// </summary>
		public bool IsPreviewing
		{
			get { return engine.Operation == EngineOperation.Preview || clipBeingReviewed != null; }
		}

		public string IsPreviewingText
		{
			get { return IsPreviewing ? Resources.IsPreviewingOn : Resources.IsPreviewingOff; }
		}

		public bool IsRecording
		{
			get { return engine.Operation == EngineOperation.Capture && engine.State == EngineState.Active; }
		}

		/// <summary>
		/// Whether the user asked for preview; it is taken up again after capture or playout.
		/// </summary>
		public bool PreviewRequested
		{
			get { return previewRequested; }
			private set
			{
				previewRequested = value;
				OnPropertyChanged(new PropertyChangedEventArgs("PreviewRequested"));
			}
		}

		/// <summary>
		/// Gives the engine the document's presentation and container and the options; the
		/// engine is stopped first if it runs.
		/// </summary>
		public void InitializeEngine()
		{
			if (engine.State != EngineState.Idle || engine.Operation != EngineOperation.None)
			{
				engine.Stop();
			}

			OptionsModel options = MainModel.OptionsModel;
			presentation = CreatePresentation();
			container.FileOptions = options.FileOptions;
			engine.Presentation = presentation;
			engine.Container = container;
			engine.OnlyServoLockFrames = options.OnlyCaptureServoLockFrames;
			engine.IgnoreDiscontinuities = PlayoutEngine != null ? options.IgnoreLostFramesOnPlayout : options.IgnoreLostFrames;

			if (engine is LogEngine)
			{
				((LogEngine)engine).Device.AutoEject = options.AutoEjectTape;
			}
			if (engine is TriggerEngine)
			{
				((TriggerEngine)engine).LiteralDuration = options.LiteralDuration;
			}
			if (engine is ControlledPlayoutEngine)
			{
				((ControlledPlayoutEngine)engine).PrerollSkip = options.PrerollSkip;
			}
		}

		public void Preview()
		{
			PreviewRequested = true;
			StartPreview();
		}

		public void StartPreview()
		{
			InitializeEngine();
			engine.StartPreview();
		}

		/// <summary>
		/// Ends capture or playout; the preview request is kept.
		/// </summary>
		public void Stop()
		{
			engine.Stop();
		}

		public void StopEngine()
		{
			PreviewRequested = false;
			engine.Stop();
		}

		public void StopPlayback()
		{
			clipBeingReviewed = null;
			if (reviewEngine != null)
			{
				reviewEngine.Stop();
			}
			StopEngine();
		}

		/// <summary>
		/// Plays the clip's file out to the document's device, from its mark in (else start) to its
		/// mark out (else end), on a controlled playout engine with a manual station that the
		/// transport commands drive; the monitor previews what it sends, and the clip is being
		/// reviewed until that engine stops.
		/// </summary>
		public void Review(ClipBase clipBase)
		{
			StopPlayback();
			TimeCode start = (clipBase.MarkIn ?? clipBase.Start).Value;
			ControlledPlayoutEngine review = new ControlledPlayoutEngine { Presentation = CreatePresentation(), Container = container };
			review.ControlStations.Add(new ManualControlStation(review));
			review.SetCurrentAndNextQueueingClips(review.Add(clipBase.Path, start, ((clipBase.MarkOut ?? clipBase.End).Value - start).TotalFrames), null);
			review.StateChanged += OnReviewStateChanged;
			review.SessionError += OnEngineSessionError;
			review.FrameSent += engine_FrameSent;
			reviewEngine = review;
			clipBeingReviewed = clipBase;
			PreviewRequested = true;
			OnPropertyChanged(new PropertyChangedEventArgs("IsPreviewing"));
			review.StartPlayout();
			review.ControlStations[0].Shuttle(1.0);
		}

		/// <summary>
		/// The review's engine while a clip is being reviewed, else the document's.
		/// </summary>
		private Engine TransportEngine
		{
			get { return clipBeingReviewed != null ? reviewEngine : engine; }
		}

		private void OnReviewStateChanged(object sender, EngineEventArgs e)
		{
			if (e.State == EngineState.Teardown && sender == reviewEngine)
			{
				clipBeingReviewed = null;
				PreviewRequested = false;
				OnPropertyChanged(new PropertyChangedEventArgs("IsPreviewing"));
			}
		}

		/// <summary>
		/// Takes the document out of the main model, which takes its tab away and stops and
		/// disposes the model (MainWindowViewModel.Documents_CollectionChanged).
		/// </summary>
		public void Close()
		{
			mainModel.Documents.Remove(this);
		}

		public virtual void Dispose()
		{
			engine.Stop();
			if (reviewEngine != null)
			{
				reviewEngine.Stop();
			}
			document.PropertyChanged -= document_PropertyChanged;
			engine.StateChanged -= OnEngineStateChanged;
			engine.SessionEvent -= OnEngineSessionEvent;
			engine.SessionError -= OnEngineSessionError;
			engine.FrameReceived -= engine_FrameReceived;
			engine.FrameSent -= engine_FrameSent;
			if (frameCallbackThread != null)
			{
				frameCallbackThread.Dispose();
				frameCallbackThread = null;
			}
			if (waveOut != null)
			{
				waveOut.Dispose();
				waveOut = null;
			}
		}

		protected virtual void OnEngineStateChanged(object sender, EngineEventArgs e)
		{
			foreach (string name in new[] { "EngineState", "EngineOperation", "Activated", "IsPreviewing", "IsPreviewingText", "IsRecording" })
			{
				OnPropertyChanged(new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Keeps the document clips in step with the engine's and hands the event to the
		/// document's publish plug-in (the one whose ID is Publish.Identifier).
		/// </summary>
		protected virtual void OnEngineSessionEvent(object sender, EngineEventArgs e)
		{
			Clip clip = e is ClipEventArgs ? ((ClipEventArgs)e).Clip :
				e is WriterEventArgs && ((WriterEventArgs)e).Writer != null ? ((WriterEventArgs)e).Writer.Clip : null;
			ClipBase clipBase;
			EngineEventArgs published;

			if (clip != null && clipDictionary.TryGetValue(clip.Identifier, out clipBase))
			{
				clipBase.State = new Field<ClipState>(clip.State);
				if (e is ClipErrorEventArgs)
				{
					clipBase.LastError = ((ClipErrorEventArgs)e).Exception.Message;
				}
				if (e is WriterEventArgs && !string.IsNullOrEmpty(clip.Path))
				{
					clipBase.Path = clip.Path;
				}
				published = new VocabularyClipEventArgs(e, clipBase, clip);
			}
			else
			{
				published = new VocabularyEngineEventArgs(e, document);
			}

			Publish publish = document.Publish;
			Guid pluginId = publish == null ? Guid.Empty : publish.Identifier;
			IPipelineControlPlugin plugin = MainModel.Plugins == null ? null : MainModel.Plugins.FirstOrDefault(p => p.ID == pluginId);
			if (plugin != null)
			{
				MainModel.PluginWorker.EnqueueWorkItem(state =>
				{
					if (publish != null)
					{
						plugin.Settings = publish;
					}
					plugin.PublishEvent(published);
				}, null);
			}
		}

		private void OnEngineSessionError(object sender, EngineErrorEventArgs e)
		{
			if (e.Exception != null)
			{
				FireErrorOccurred(e.Exception);
			}
		}
		#endregion

		#region Frames
		public ImageSource ImageSource
		{
			get { return imageSource; }
		}

		/// <summary>
		/// Average level of each audio channel in dB (-72 is silence).
		/// </summary>
		public float[] AverageLevels
		{
			get { return averageLevels; }
		}

		/// <summary>
		/// The data bytes of the deck's last status reply.
		/// </summary>
		public int[] SonyData
		{
			get { return sonyData; }
		}

		public TimeCode CurrentTimeCode
		{
			get { return engine.Time; }
		}

		public TimeCode CueTimeCode
		{
			get { return cueTimeCode; }
			set
			{
				cueTimeCode = value;
				OnPropertyChanged(new PropertyChangedEventArgs("CueTimeCode"));
			}
		}

		/// <summary>
		/// The clip being played back for review, or null.
		/// </summary>
		public ClipBase ClipBeingReviewed
		{
			get { return clipBeingReviewed; }
		}

		/// <summary>
		/// Whether the deck answers on the RS-422 port.
		/// </summary>
		public bool RS422IsConnected
		{
			get { return rs422IsConnected; }
			set
			{
				rs422IsConnected = value;
				OnPropertyChanged(new PropertyChangedEventArgs("RS422IsConnected"));
			}
		}

		/// <summary>
		/// Whether the deck is under local control (not remote).
		/// </summary>
		public bool DeckIsLocal
		{
			get { return deckIsLocal; }
			set
			{
				deckIsLocal = value;
				OnPropertyChanged(new PropertyChangedEventArgs("DeckIsLocal"));
			}
		}

		/// <summary>
		/// The time of the frame the engine last took from its queues (and wrote, when capturing).
		/// </summary>
		public TimeSpan CurrentEngineTime
		{
			get { return engine.Time == null ? TimeSpan.Zero : engine.Time.ToTimeSpan(); }
		}

		/// <summary>
		/// The time code of the last video frame received (or sent).
		/// </summary>
		public TimeSpan CurrentFrameTime
		{
			get { return frameTime == null ? TimeSpan.Zero : frameTime.ToTimeSpan(); }
		}

		/// <summary>
		/// Frames in the engine's deepest receive queue (a playout engine's: frames read ahead).
		/// </summary>
		public int ReceivedDelay
		{
			get { return engine.ReceivedDelay; }
		}

		/// <summary>
		/// Megabytes written by the writers that the container's storage has not yet stored.
		/// </summary>
		public long DiskBuffer
		{
			get { return container.WriterDelay >> 20; }
		}

		/// <summary>
		/// Frames waiting to be delivered to the Pipeline (the pipeline's engines give none yet: 0).
		/// </summary>
		public long PipelineFrameQueue
		{
			get { return engine.DeliveryDelay; }
		}

		/// <summary>
		/// Where the review is in the reviewed clip, from 0 to 10 (the range of the monitor's
		/// slider); setting it jumps there.
		/// </summary>
		public double Scrubber
		{
			get
			{
				Clip clip = clipBeingReviewed == null ? null : reviewEngine.ClipsSnapshot[0];
				return clip == null || reviewEngine.Time == null || clip.Duration == 0 ? 0.0 : 10.0 * (reviewEngine.Time - clip.Start).TotalFrames / clip.Duration;
			}
			set
			{
				if (clipBeingReviewed != null)
				{
					Clip clip = reviewEngine.ClipsSnapshot[0];
					PlaybackStation.Jump(clip, clip.Start + (int)(value * clip.Duration / 10.0), false);
				}
			}
		}

		/// <summary>
		/// The chosen channels of the frame, mixed to 16-bit stereo, go to the default wave-out
		/// device; each check box of the audio monitor chooses a pair by its first channel.
		/// </summary>
		private void PlayPreviewAudio(PcmAudioFrame frame)
		{
			if (waveOut == null)
			{
				int rate = presentation.SampleRate;
				waveOut = new WaveOut(new WaveFormatEx { FormatTag = 1, Channels = 2, SamplesPerSec = rate, AvgBytesPerSec = rate * 4, BlockAlign = 4, BitsPerSample = 16 });
				waveOut.Open(new IntPtr(-1));
			}
			List<bool> pairs = document.AudioPreview == null ? null : document.AudioPreview.Channels;
			waveOut.Play(frame.GetMonitorAudio(pairs == null ? null :
				Enumerable.Range(0, frame.Channels).Select(c => c - c % 2 >= pairs.Count || pairs[c - c % 2]).ToArray()));
		}

		/// <summary>
		/// Preview pictures are decoded on their own thread, the latest frame first; the deck's
		/// status and the audio levels come with the frames.
		/// </summary>
		protected virtual void engine_FrameReceived(RtpFrame frame)
		{
			if (frame is RtpVideoFrame)
			{
				if (document.EnableVideoPreview)
				{
					if (frameCallbackThread == null)
					{
						frameCallbackThread = new RtpFrameCallbackThread();
					}
					frameCallbackThread.RequestCallback(frame, DecodePreviewFrame);
				}
				frameTime = frame.TimeCode;
				foreach (string name in new[] { "CurrentTimeCode", "CurrentEngineTime", "CurrentFrameTime", "ReceivedDelay", "DiskBuffer", "PipelineFrameQueue", "Scrubber" })
				{
					OnPropertyChanged(new PropertyChangedEventArgs(name));
				}
			}
			else if (frame is PcmAudioFrame)
			{
				if (audioMeter == null)
				{
					audioMeter = new AudioMeter(presentation);
				}
				audioMeter.MeterFrame((PcmAudioFrame)frame);
				averageLevels = audioMeter.GetAverageLevels();
				OnPropertyChanged(new PropertyChangedEventArgs("AverageLevels"));
				if (document.EnableAudioPreview)
				{
					PlayPreviewAudio((PcmAudioFrame)frame);
				}
			}
			else if (frame is RtpApplicationFrame && engine.Client != null)
			{
				DeviceMessage status = engine.Client.ExtractSonyDevice(frame);
				if (status != null && status.ContainsStatus)
				{
					DeviceStatus deck = DeviceStatus.Create(status);
					RS422IsConnected = !deck.Rs422Disconnected;
					DeckIsLocal = deck.Local;
					sonyData = Enumerable.Range(0, status.DataCount).Select(i => (int)status[i]).ToArray();
					OnPropertyChanged(new PropertyChangedEventArgs("SonyData"));
				}
			}
		}

		protected virtual void engine_FrameSent(RtpFrame frame)
		{
			engine_FrameReceived(frame);
		}

		/// <summary>
		/// The frames come in the engine's presentation (the review's, while a clip is being
		/// reviewed): JPEG ones are decoded as JPEG, the others through QuickTime; the decoder is
		/// renewed when that presentation changes. A frame that cannot be decoded leaves the
		/// picture as it was.
		/// </summary>
		private void DecodePreviewFrame(RtpFrame frame)
		{
			try
			{
				Presentation framePresentation = TransportEngine.Presentation;
				if (videoDecoder == null || videoDecoderPresentation != framePresentation)
				{
					if (videoDecoder is IDisposable)
					{
						((IDisposable)videoDecoder).Dispose();
					}
					videoDecoder = null;
					videoDecoderPresentation = framePresentation;
					videoDecoder = framePresentation.VideoFormat == VideoFormat.Jpeg || framePresentation.VideoFormat == VideoFormat.MotionJpegA
						? (VideoDecoder)new JpegVideoDecoder(framePresentation) : new QuickTimeVideoDecoder(framePresentation);
				}
				ImageSource image = videoDecoder.DecodeFrameAsImageSource((RtpVideoFrame)frame);
				image.Freeze();
				imageSource = image;
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				frame.Release();
			}

			EventHandler handler = ImageSourceChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public static byte[] GetBitmapBytes(ImageSource imageSource)
		{
			var encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create((BitmapSource)imageSource));
			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				return stream.ToArray();
			}
		}

		public static ImageSource GetImageSource(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				return null;
			}

			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = new MemoryStream(bytes);
			image.EndInit();
			image.Freeze();
			return image;
		}
		#endregion

		#region Deck and playback commands
		public bool CanSendDeviceCommand(PlaybackEngineAndDeckCommand command)
		{
			Engine transport = TransportEngine;
			if (transport.Client == null || transport.State == EngineState.Idle)
			{
				return false;
			}
			return PlaybackStation != null || RS422IsConnected;
		}

		/// <summary>
		/// A controlled playout engine with a manual control station (the review's, while a clip is
		/// being reviewed) is driven directly; any other engine passes the command to the deck on
		/// the device's RS-422 port.
		/// </summary>
		public void SendDeviceCommand(PlaybackEngineAndDeckCommandArgs args)
		{
			ControlStation station = PlaybackStation;
			if (station != null)
			{
				SendPlaybackCommand(station, args);
				return;
			}

			DeviceCommand command = GetDeckCommand(args);
			if (command != null && engine.Client != null)
			{
				command.Callback = args.Callback;
				engine.Client.SendDeviceCommandAsync(command);
			}
		}

		private ControlStation PlaybackStation
		{
			get
			{
				ControlledPlayoutEngine playout = TransportEngine as ControlledPlayoutEngine;
				return playout == null ? null : playout.ControlStations.OfType<ManualControlStation>().FirstOrDefault();
			}
		}

		private void SendPlaybackCommand(ControlStation station, PlaybackEngineAndDeckCommandArgs args)
		{
			Clip[] clips = station.Engine.ClipsSnapshot;
			switch (args.Command)
			{
				case PlaybackEngineAndDeckCommand.Stop:
				case PlaybackEngineAndDeckCommand.Pause:
					station.Shuttle(0.0);
					break;
				case PlaybackEngineAndDeckCommand.Play:
					station.Shuttle(1.0);
					break;
				case PlaybackEngineAndDeckCommand.TogglePlay:
					station.Shuttle(station.Engine.IsStopped ? 1.0 : 0.0);
					break;
				case PlaybackEngineAndDeckCommand.Rewind:
					station.Shuttle(-MaximumShuttleSpeed);
					break;
				case PlaybackEngineAndDeckCommand.FastForward:
					station.Shuttle(MaximumShuttleSpeed);
					break;
				case PlaybackEngineAndDeckCommand.Shuttle:
					station.Shuttle(Convert.ToDouble(args.Parameter));
					break;
				case PlaybackEngineAndDeckCommand.StepForward:
					station.Jog(1.0);
					break;
				case PlaybackEngineAndDeckCommand.StepBackward:
					station.Jog(-1.0);
					break;
				case PlaybackEngineAndDeckCommand.GoToStart:
					if (clips.Length > 0)
						station.Jump(clips[0], clips[0].Start, false);
					break;
				case PlaybackEngineAndDeckCommand.GoToEnd:
					if (clips.Length > 0)
						station.Jump(clips[clips.Length - 1], clips[clips.Length - 1].End, false);
					break;
				case PlaybackEngineAndDeckCommand.GoToFrame:
					station.Jog(Convert.ToDouble(args.Parameter));
					break;
				case PlaybackEngineAndDeckCommand.GoToTimeCode:
					TimeCode time = (TimeCode)args.Parameter;
					Clip target = clips.FirstOrDefault(c => c.Contains(time));
					if (target != null)
						station.Jump(target, time, false);
					break;
			}
		}

		private DeviceCommand GetDeckCommand(PlaybackEngineAndDeckCommandArgs args)
		{
			TimeCode now = CurrentTimeCode;
			switch (args.Command)
			{
				case PlaybackEngineAndDeckCommand.Stop:
				case PlaybackEngineAndDeckCommand.Pause:
					deckPlaying = false;
					return DeviceCommand.Stop;
				case PlaybackEngineAndDeckCommand.Play:
					deckPlaying = true;
					return DeviceCommand.Play;
				case PlaybackEngineAndDeckCommand.TogglePlay:
					deckPlaying = !deckPlaying;
					return deckPlaying ? DeviceCommand.Play : DeviceCommand.Stop;
				case PlaybackEngineAndDeckCommand.Rewind:
					return DeviceCommand.Rewind;
				case PlaybackEngineAndDeckCommand.FastForward:
					return DeviceCommand.FastForward;
				case PlaybackEngineAndDeckCommand.Shuttle:
					// The wheel gives a share of full speed; the deck takes 0 to 255.
					double speed = Convert.ToDouble(args.Parameter);
					short deckSpeed = (short)Math.Min(255, Math.Abs(speed) * 255 / MaximumShuttleSpeed);
					return speed == 0.0 ? DeviceCommand.Stop : speed > 0 ? DeviceCommand.Shuttle(deckSpeed) : DeviceCommand.ShuttleRev(deckSpeed);
				case PlaybackEngineAndDeckCommand.StepForward:
					return now == null ? null : DeviceCommand.CueUpWithData(now + 1);
				case PlaybackEngineAndDeckCommand.StepBackward:
					return now == null ? null : DeviceCommand.CueUpWithData(now + (-1));
				case PlaybackEngineAndDeckCommand.GoToFrame:
					return now == null ? null : DeviceCommand.CueUpWithData(now + Convert.ToInt32(args.Parameter));
				case PlaybackEngineAndDeckCommand.GoToTimeCode:
					return DeviceCommand.CueUpWithData((TimeCode)args.Parameter);
				case PlaybackEngineAndDeckCommand.GoToStart:
				case PlaybackEngineAndDeckCommand.GoToEnd:
					ClipBase first = document.Clips.FirstOrDefault();
					ClipBase last = document.Clips.LastOrDefault();
					if (first == null)
						return null;
					return DeviceCommand.CueUpWithData(args.Command == PlaybackEngineAndDeckCommand.GoToStart ? first.Start.Value : last.End.Value);
			}
			return null;
		}

		private const double MaximumShuttleSpeed = 1.0;
		#endregion

		/// <summary>
		/// Adds an engine clip for a document clip, from its mark in (else start) to its mark out
		/// (else end), with its name, tape and metadata.
		/// </summary>
		protected void AddPlayoutClip(ClipBase clipBase, Func<TimeCode, int, Clip> add)
		{
			clipBase.State = new Field<ClipState>(ClipState.Waiting);
			clipBase.LastError = null;

			TimeCode start = (clipBase.MarkIn ?? clipBase.Start).Value;
			TimeCode end = (clipBase.MarkOut ?? clipBase.End).Value;
			int duration = end.TotalFrames - start.TotalFrames;
			if (duration < 0)
			{
				duration += start.Midnight;
			}

			Clip clip = add(start, duration);
			clip.Name = clipBase.Title;
			clip.Tape = GetTapeNameFromClipBase(clipBase);
			clip.Metadata = new Metadata();
			PopulateMetadataFromClipBase(clip.Metadata, clipBase);
			clipDictionary.Add(clip.Identifier, clipBase);
		}

		#region Avid Interplay
		/// <summary>
		/// Lists the root folders of the server's first workgroup with the given credentials; the
		/// answer's Errors tell what the server refused.
		/// </summary>
		public static E.GetChildrenResponseType VerifyInterplayConnection(string host, int? port, string user, string password)
		{
			string server = "http://" + host + (port.HasValue ? ":" + port.Value : string.Empty);

			var infrastructure = new F.InfrastructurePortTypeClient("InfrastructurePort", server + "/services/Infrastructure");
			F.GetConfigurationInformationResponseType configuration = infrastructure.GetConfigurationInformation(new F.GetConfigurationInformationType());
			string workgroup = configuration.Results.Workgroup[0].WorkgroupName;

			var assets = new E.AssetsPortTypeClient("AssetsPort", server + "/services/Assets");
			return assets.GetChildren(new E.UserCredentialsType { Username = user, Password = password },
				new E.GetChildrenType { InterplayURI = "interplay://" + workgroup, IncludeFolders = true, IncludeFoldersSpecified = true });
		}
		#endregion

		#region Fields
		private readonly DocumentBase document;
		private readonly Engine engine;
		private readonly MainModel mainModel;
		private readonly Dictionary<Guid, ClipBase> clipDictionary = new Dictionary<Guid, ClipBase>();
		private Presentation presentation;
		private Container container;
		private string path;
		private bool isDirty;
		private bool previewRequested;
		private bool rs422IsConnected;
		private bool deckIsLocal;
		private bool deckPlaying;
		private TimeCode cueTimeCode;
		private ClipBase clipBeingReviewed;
		private ControlledPlayoutEngine reviewEngine;
		private TimeCode frameTime;
		private WaveOut waveOut;
		private ImageSource imageSource;
		private float[] averageLevels = { -72f, -72f };
		private int[] sonyData;
		private RtpFrameCallbackThread frameCallbackThread;
		private VideoDecoder videoDecoder;
		private Presentation videoDecoderPresentation;
		private AudioMeter audioMeter;
		#endregion
	}

	/// <summary>
	/// A document model for one kind of document; without a document it starts a new one.
	/// </summary>
	public abstract class DocumentModel<T> : DocumentModel where T : DocumentBase, new()
	{
		protected DocumentModel(T document, Engine engine, MainModel mainModel)
			: base(document ?? NewDocument(), engine, mainModel)
		{
		}

		/// <summary>
		/// A new document takes the settings that Save Settings as Template wrote to
		/// template.pipeline (Service, Video, Audio, Container, TimeBase, HandleLength, Publish,
		/// ManualTrigger_Duration) when that file exists.
		/// </summary>
		private static T NewDocument()
		{
			string templatePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obratia\\template.pipeline");
			if (!System.IO.File.Exists(templatePath))
			{
				return new T();
			}
			XElement document = XElement.Parse(new T().Serialize());
			foreach (XElement setting in XElement.Load(templatePath).Elements())
			{
				document.Elements(setting.Name).Remove();
				document.Add(setting);
			}
			return (T)Obratia.Soa.Vocabulary.Document.Deserialize(typeof(T), document.ToString());
		}

		public new T Document
		{
			get { return (T)base.Document; }
		}
	}
}
