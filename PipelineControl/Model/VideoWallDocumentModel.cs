/*
 * Keeps a video wall document's list of videos and an observable list of document models in step,
 * and saves the document as XML. Two collection-changed handlers do the syncing. Add, remove and
 * replace in the document's Videos add, remove or replace models in VideoDocumentModels. Adds and
 * removes in VideoDocumentModels insert or remove matching videos in the document. Items are
 * matched by Windows path, and each side first checks whether the other already holds the item, so
 * a change that echoes back through the opposite handler does nothing. Models are shared with the
 * main model's Documents, which owns them. VideoHeight edits and sync edits set IsDirty, and
 * saving clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Obratia.Soa.Application.Pipeline.Extensions;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Model
{
	//------------------------------------------------------------------------------------------------------------
	//	VideoWallDocumentModel
	//------------------------------------------------------------------------------------------------------------
	public class VideoWallDocumentModel : IDisposable, INotifyPropertyChanged
	{
		#region Fields
		private	bool									disposed									= false;
		/// <summary>
		/// Holds one model per distinct video path. Its CollectionChanged is wired to
		/// OnDocumentModelsCollectionChanged in the constructor.
		/// </summary>
		private ObservableCollection<DocumentModel>		videoDocumentModels							= new ObservableCollection<DocumentModel>();
		private bool									isDirty										= false;
		private string									path										= string.Empty;
		/// <summary>
		/// Shared registry of open documents. Models found there are reused instead of loaded
		/// again, and models listed there are not disposed on removal.
		/// </summary>
		private MainModel								mainModel;
        private Obratia.Soa.Application.Pipeline.Vocabulary.VideoWallDocument videoWallDocument;
		#endregion	// Fields


		#region Constructor
		public VideoWallDocumentModel(VideoWallDocument videoWallDocument, MainModel model)
		{
			// mainModel must be set before Document, because the Document setter loads models
			// through it. The setter runs before this model's own collection handler is attached,
			// so the first fill of VideoDocumentModels does not insert videos back into the
			// document or mark it dirty.
			mainModel = model;
			Document = videoWallDocument;
			videoDocumentModels.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDocumentModelsCollectionChanged);
		}
		~VideoWallDocumentModel()                                        
		{
			Dispose(false);
		}
		#endregion // Constructor


		#region Properties
		/// <summary>
		/// Reads and writes the height on the document's VideoWallPrivate part. A real change sets
		/// IsDirty before the change notification is raised.
		/// </summary>
		public double VideoHeight
		{
			get { return Document.VideoWallPrivate.VideoHeight; }
			set
			{
				if (Document.VideoWallPrivate.VideoHeight != value)
				{
					Document.VideoWallPrivate.VideoHeight = value;
					IsDirty = true;
					OnPropertyChanged("VideoHeight");
				}
			}
		}
		

		public ObservableCollection<DocumentModel> VideoDocumentModels
		{
			get { return videoDocumentModels; }
		}

		
		public string Path
		{
			get { return path; }
			set
			{
				if (path != value)
				{
					path = value;
					OnPropertyChanged("Path");
				}
			}
		}


		/// <summary>
		/// Unlike VideoHeight, a change here raises PropertyChanged but leaves IsDirty as it is.
		/// </summary>
		public bool AutoActivate
		{
			get { return Document.AutoActivate; }
			set
			{
				if (Document.AutoActivate != value)
				{
					Document.AutoActivate = value;
					OnPropertyChanged("AutoActivate");
				}
			}
		}

		/// <summary>
		/// Private setter: only a real edit, SaveTo or ClearIsDirty changes the flag. Each change
		/// raises PropertyChanged for "IsDirty".
		/// </summary>
		public bool IsDirty
		{
			get { return isDirty; }
			private set
			{
				if (isDirty != value)
				{
					isDirty = value;
					OnPropertyChanged("IsDirty");
				}
			}
		}


		public VideoWallDocument Document
		{
			get { return videoWallDocument; }
			// A null value or the same document is ignored. An old document has its Videos cleared
			// while the handler is still attached, and the handler is detached after that. The new
			// document's existing videos are replayed as one synthetic Add event, so
			// VideoDocumentModels is built from them straight away.
			private set
			{
				if (videoWallDocument != value && value != null)
				{
					if (videoWallDocument != null)
					{
						videoWallDocument.Videos.Clear();
						videoWallDocument.Videos.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnVideoWallDocumentVideosCollectionChanged);
					}
					videoWallDocument = value;
					videoWallDocument.Videos.CollectionChanged += new NotifyCollectionChangedEventHandler(OnVideoWallDocumentVideosCollectionChanged);
					var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, videoWallDocument.Videos.ToList());
					OnVideoWallDocumentVideosCollectionChanged(videoWallDocument, eventArgs);
				}
			}
		}
		#endregion // Properties


		#region Methods
		/// <summary>
		/// Writes to the current Path. Use Save(string) when no path has been set yet.
		/// </summary>
		public void Save()
		{
			SaveTo(Path);
		}

		public void Save(string path)
		{
			SaveTo(path);
		}


		public void ClearIsDirty()
		{
			if (IsDirty)
			{
				IsDirty = false;
			}
		}
		#endregion // Methods


		#region Private Methods
		protected virtual void Dispose(bool disposing)
		{
			// Dispose(true) detaches both collection handlers. The finalizer path, Dispose(false),
			// only sets the flag and does not touch other objects.
			if (!disposed)
			{
				if (disposing)
				{
					Document.Videos.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnVideoWallDocumentVideosCollectionChanged);
					VideoDocumentModels.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnDocumentModelsCollectionChanged);
				}
			}
			disposed = true;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Only runs in DEBUG builds. A name that is not a public property is written to debug
		/// output; no exception is thrown.
		/// </summary>
		[Conditional("DEBUG")]
		[DebuggerStepThrough]
		private void VerifyPropertyName(string propertyName)
		{
			// Verify that the property name matches a real, public, instance property on this object.
			if (TypeDescriptor.GetProperties(this)[propertyName] == null)
			{
				string msg = "Invalid property name: " + propertyName;

				Debug.Write(msg);
			}
		}

		/// <summary>
		/// Only Add, Remove and Replace are handled, and every other action is ignored. Replace
		/// uses only NewItems, because the replaced slot is found by the new video's index in
		/// Document.Videos.
		/// </summary>
		void OnVideoWallDocumentVideosCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
			    MakeVideoDocumentModels(e.NewItems.OfType<VideoWallVideo>());
                return;
            }
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
                RemoveVideoDocumentModels(e.OldItems.OfType<VideoWallVideo>());
                return;
            }
			if (e.Action == NotifyCollectionChangedAction.Replace)
			{
                ReplaceVideoDocumentModels(e.NewItems.OfType<VideoWallVideo>());
			}
		}

		/// <summary>
		/// Replace is ignored on purpose. ReplaceVideoDocumentModels sets an indexed item in
		/// VideoDocumentModels, and that must not push a change back into the document.
		/// </summary>
		void OnDocumentModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
                MakeVideoWallVideos(e.NewItems.OfType<DocumentModel>());
                return;
            }
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
                RemoveVideoWallVideos(e.OldItems.OfType<DocumentModel>());
			}
		}

		private void SaveTo(string path)
		{
			var	xmlWriterSettings =
   new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.UTF8, CloseOutput = true };
			using (System.Xml.XmlWriter writer =
   System.Xml.XmlWriter.Create(path, xmlWriterSettings)
				)
			{
				Document.Serialize(writer);
				writer.Close();
			}
			// Path and IsDirty are only updated after serialization succeeds. If writing throws,
			// the model keeps its old path and stays dirty.
			this.Path = path;
			IsDirty = false;
		}

        /// <summary>
        /// For each video: if a model with its path is already in VideoDocumentModels, it is
        /// skipped. Otherwise the model is reused from mainModel.Documents or loaded from the file.
        /// Adding it to VideoDocumentModels triggers MakeVideoWallVideos, which finds the video
        /// already in the document and inserts nothing.
        /// </summary>
        private void MakeVideoDocumentModels(IEnumerable<VideoWallVideo> videoWallVideosToAdd)
        {
            StringBuilder exceptionMessages = new StringBuilder();

            DocumentModel tempDocModel = null;
            foreach (VideoWallVideo video in videoWallVideosToAdd)
            {
                string videoPath = video.Path.Value.ToWindowsPath();

                bool docModelDoesExist = mainModel.Documents.Where(docModel => docModel.Path == videoPath).Count() > 0;
                bool videoDocModelDoesExist = VideoDocumentModels.Where(videoDocModel => videoDocModel.Path == videoPath).Count() > 0;

                tempDocModel = null;
                if (!videoDocModelDoesExist)
                {
                    if (docModelDoesExist)
                    {
                        List<DocumentModel> tempDocModelList = mainModel.Documents.Where(docModel => docModel.Path == videoPath).ToList();
                        tempDocModel = tempDocModelList[0];
                    }
                    else
                    {
                        try
                        {
                            // A missing file is not an error here: a NullDocumentModel carrying
                            // the path stands in for it, so later removal by path still finds it.
                            // Other load failures are collected as messages.
                            tempDocModel = DocumentModel.Deserialize(videoPath, mainModel);
                        }
                        catch (FileNotFoundException)
                        {
                            tempDocModel = new NullDocumentModel(mainModel);
                            tempDocModel.Path = videoPath;
                        }
                        catch (Exception e)
                        {
                            exceptionMessages.AppendLine(e.Message);
                        }
                    }

                    if (tempDocModel != null)
                    {
                        VideoDocumentModels.Add(tempDocModel);
                    }
                }

                string allMessages = exceptionMessages.ToString();
                if (!string.IsNullOrEmpty(allMessages))
                {
                    // Any collected message throws at the end of that video's iteration. Videos
                    // later in the batch are not processed.
                    throw (new Exception(allMessages));
                }

                // Only models loaded here are registered with the main model. Reused models are
                // already there, and NullDocumentModel placeholders are never registered.
                if ((!docModelDoesExist) && (tempDocModel != null) && !(tempDocModel is NullDocumentModel))
                {
                    mainModel.Documents.Add(tempDocModel);
                }
            }
        }

        private void RemoveVideoDocumentModels(IEnumerable<VideoWallVideo> videoWallVideosToRemove)
        {
            foreach (VideoWallVideo videoToRemove in videoWallVideosToRemove)
            {
                DocumentModel docToRemove = VideoDocumentModels.FirstOrDefault(docModel => docModel.Path == videoToRemove.Path.Value.ToWindowsPath());

                if (docToRemove != null)
                {
                    VideoDocumentModels.Remove(docToRemove);

                    // A model still listed in mainModel.Documents is in use elsewhere, so it is
                    // only taken off the wall. A model the main model does not hold, such as a
                    // placeholder, is disposed here.
                    if (!mainModel.Documents.Contains(docToRemove))
                        docToRemove.Dispose();
                }
            }
        }

        private void ReplaceVideoDocumentModels(IEnumerable<VideoWallVideo> replacementVideos)
        {
            foreach (VideoWallVideo replacementVideo in replacementVideos)
            {
                // The replacement is already in Document.Videos, so its index there gives the slot
                // in VideoDocumentModels. This relies on both lists having the same order.
                int replacedVideoIndex = Document.Videos.IndexOf(replacementVideo);

                DocumentModel replacementDocModel = null;
                // The check skips NullDocumentModel entries, so a path that only has a placeholder
                // is loaded again. Load errors are not caught here and propagate to whoever
                // changed Videos.
                bool docExists = (mainModel.Documents.FirstOrDefault(d => (d.Path == replacementVideo.Path.Value.ToWindowsPath()) && (!(d is NullDocumentModel))) != null);
                if (docExists)
                {
                    replacementDocModel = mainModel.Documents.FirstOrDefault(d => d.Path == replacementVideo.Path.Value.ToWindowsPath());
                }
                else
                {
                    replacementDocModel = DocumentModel.Deserialize(replacementVideo.Path.Value.ToWindowsPath(), mainModel);
                    mainModel.Documents.Add(replacementDocModel);
                }
                try
                {
                    this.VideoDocumentModels[replacedVideoIndex] = replacementDocModel;
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An index with no matching slot only writes a trace line, and the remaining
                    // replacements still run.
                    Trace.WriteLineIf(PipelineControl.TraceError, "Video Wall: Failed to replace video document model, index out of range");
                }
            }
        }

        /// <summary>
        /// For each added model whose path is not yet in the document, a video is built from the
        /// path and inserted at the model's own index. This keeps the two lists in the same order,
        /// and the document is marked dirty.
        /// </summary>
        private void MakeVideoWallVideos(IEnumerable<DocumentModel> docModelsAdded)
        {
            foreach (DocumentModel docModel in docModelsAdded)
            {
                bool inDocument = Document.Videos.Where(video => video.Path.Value.ToWindowsPath() == docModel.Path).Count() > 0;

                if (!inDocument)
                {
                    VideoWallVideo vwVideoToAdd = VideoWallVideo.VideoWallVideoFromPath(docModel.Path);

                    int targetIndex = VideoDocumentModels.IndexOf(docModel);

                    Document.Videos.Insert(targetIndex, vwVideoToAdd);
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// For each removed model, the first video with the same Windows path is removed and the
        /// document is marked dirty. When the removal started from Document.Videos, the video is
        /// already gone and nothing happens.
        /// </summary>
        private void RemoveVideoWallVideos(IEnumerable<DocumentModel> docModelsRemoved)
        {
            foreach (DocumentModel docModel in docModelsRemoved)
            {
                bool containsDocModel = Document.Videos.Where(video => video.Path.Value.ToWindowsPath() == docModel.Path).Count() > 0;

                if (containsDocModel)
                {
                    VideoWallVideo vwVideoToRemove = Document.Videos.FirstOrDefault(video => video.Path.Value.ToWindowsPath() == docModel.Path);
                    Document.Videos.Remove(vwVideoToRemove);
                    IsDirty = true;
                }
            }
        }
		#endregion // Private Methods
        
        
        #region IDisposable Members                                         
		public void Dispose()                                             
		{                                                                    
		    Dispose(true);                                                   
		    // Cleanup is already done, so the finalizer is not needed.
		    GC.SuppressFinalize(this);                                       
		}                                                                    
		#endregion // IDisposable Members


		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion // INotifyPropertyChanged Members
	}
}
