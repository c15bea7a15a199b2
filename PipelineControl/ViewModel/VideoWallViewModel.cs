namespace Obratia.Soa.Application.Pipeline.ViewModel
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Collections.Specialized;
   using System.ComponentModel;
   using System.IO;
   using System.Linq;
   using System.Text;
   using System.Windows;
   using System.Windows.Input;
   using View;
   using Model;
   using Pipeline;
   using Media;
   using Decorators;
   using Extensions;
   using Vocabulary;
   using ClipState = Obratia.Soa.Pipeline.ClipState;
   using ErrorEventArgs = Obratia.Soa.Pipeline.ErrorEventArgs;
   
   /// <summary>
   /// View model for a video wall document.
   /// </summary>
   internal class VideoWallViewModel : BaseViewModel, IDisposable
   {
       #region Private Data

       // Main window view model.
       private MainWindowViewModel mainWindowViewModel;

       // Model for the video wall document.
       private VideoWallDocumentModel documentModel;

       // ListCollection of video wall item view models.
       private DisposableListCollectionView videoWallItemCollectionView = new DisposableListCollectionView(new ObservableCollection<VideoWallItemViewModel>());
       private bool activateAll;
       private bool manualStartStop;

       // Command for removing a video wall item view model.
       private ICommand removeVideoItemCommand;

       // Command for opening the video wall document.
       private ICommand openCommand;

       // Command for saving the video wall document.
       private ICommand saveCommand;

       // Command for saving the video wall document at a specified location.
       private ICommand saveAsCommand;
       private ICommand manualStartCommand;
       private ICommand manualStopCommand;

       private MostRecentFiles mruList;
       private readonly List<InputBinding> inputBindings;
       private readonly List<CommandBinding> commandBindings;
       private bool disposed;

       #endregion
       #region Events

       /// <summary>
       /// Raised when the user must choose where the video wall document is saved.
       /// </summary>
       public event EventHandler<FileDialogArgs> RequestShowSaveDialog;

       /// <summary>
       /// Raised when the user must choose a video wall document to open.
       /// </summary>
       public event EventHandler<FileDialogArgs> RequestShowOpenFileDialog;

       /// <summary>
       /// Raised when the video documents must be saved before the video wall can be saved.
       /// </summary>
       public event EventHandler DocumentsMustBeSaved;

       /// <summary>
       /// Raised to ask the user whether unsaved changes may be discarded.
       /// </summary>
       public event EventHandler<YesNoArgs> RequestDiscardUnsavedChanges;

       /// <summary>
       /// Raised when opening a video wall document failed.
       /// </summary>
       public event EventHandler<ErrorEventArgs> OpenVideoWallFailed;

       /// <summary>
       /// Raised when adding a video wall item failed.
       /// </summary>
       public event EventHandler<ErrorEventArgs> AddVideoWallItemFailed;

       #endregion
       #region Constructors

       /// <summary>
       /// Initializes a new instance of the VideoWallViewModel class.
       /// </summary>
       /// <param name="mainWindowViewModel">Main window view model that creates this view model.</param>
       public VideoWallViewModel(MainWindowViewModel mainWindowViewModel)
      {
           // Set before DocumentModel because the DocumentModel setter and the constructor's
           // document model both read mainWindowViewModel.
           this.mainWindowViewModel = mainWindowViewModel;
           // Assigning through the property subscribes to the model's events and builds one wall
           // item view model per video document already in the model.
           this.DocumentModel = new VideoWallDocumentModel(new VideoWallDocument(), this.mainWindowViewModel.Model);
           this.VideoWallItemCollectionView.CurrentChanged += this.OnVideoWallItemCollectionViewCurrentChanged;
           this.inputBindings = new List<InputBinding>();
           // Ctrl+Shift+S saves, Ctrl+Shift+A saves as and Ctrl+Shift+O opens, so these shortcuts
           // do not clash with the plain Ctrl shortcuts of the main window.
           this.inputBindings.Add(new KeyBinding(this.SaveCommand, Key.S, ModifierKeys.Control | ModifierKeys.Shift));
           this.inputBindings.Add(new KeyBinding(this.SaveAsCommand, Key.A, ModifierKeys.Control | ModifierKeys.Shift));
           this.inputBindings.Add(new KeyBinding(this.OpenCommand, Key.O, ModifierKeys.Control | ModifierKeys.Shift));
           this.commandBindings = new List<CommandBinding>();
           var activateCommandBinding = new CommandBinding(VideoWallCommands.ActivateWallItem, this.OnActivateWallItem, this.CanActivateWallItem);
           // Class command bindings are registered for every VideoWallView in the process, and
           // such a registration cannot be undone. Each new VideoWallViewModel adds one more
           // handler set for the same commands.
           CommandManager.RegisterClassCommandBinding(typeof(VideoWallView), activateCommandBinding);
           // These bindings are also kept in the list, so a view can add them to its own
           // CommandBindings.
           this.CommandBindings.Add(activateCommandBinding);
           var deactivateCommandBinding = new CommandBinding(VideoWallCommands.DeactivateWallItem, this.OnDeactivateWallItem, this.CanDeactivateWallItem);
           CommandManager.RegisterClassCommandBinding(typeof(VideoWallView), deactivateCommandBinding);
           this.CommandBindings.Add(deactivateCommandBinding);
           var startCaptureCommandBinding = new CommandBinding(VideoWallCommands.StartCapture, this.OnStartCapture, this.CanStartCapture);
           CommandManager.RegisterClassCommandBinding(typeof(VideoWallView), startCaptureCommandBinding);
           this.CommandBindings.Add(startCaptureCommandBinding);
           var stopCaptureCommandBinding = new CommandBinding(VideoWallCommands.StopCapture, this.OnStopCapture, this.CanStopCapture);
           CommandManager.RegisterClassCommandBinding(typeof(VideoWallView), stopCaptureCommandBinding);
           this.CommandBindings.Add(stopCaptureCommandBinding);
       }

       #endregion
       #region Public properties

       /// <summary>
       /// Gets the collection view for the video wall item view models.
       /// </summary>
       public DisposableListCollectionView VideoWallItemCollectionView
       {
           get { return this.videoWallItemCollectionView; }
       }

       /// <summary>
       /// Gets the height of the video wall item view models.
       /// </summary>
       public double VideoHeight
       {
           get
           {
               return this.DocumentModel.VideoHeight;
           }

           set
           {
               // Wall items get the new height only when the value really changes, so setting the
               // same height raises no notification.
               if (this.DocumentModel.VideoHeight != value)
               {
                   this.DocumentModel.VideoHeight = value;
                   var videoWallItemViewModels = this.VideoWallItemCollectionView.OfType<VideoWallItemViewModel>();
                   foreach (VideoWallItemViewModel videoWallItemViewModel in videoWallItemViewModels)
                   {
                       // The value is read back from the model and not taken from value, so each
                       // item gets whatever height the model actually stored.
                       videoWallItemViewModel.ImageSourceHeight = this.DocumentModel.VideoHeight;
                   }

                   this.OnPropertyChanged("VideoHeight");
               }
           }
       }

       /// <summary>
       /// Determines if any clips are being captured
       /// </summary>
       private bool AnyClipsBeingCaptured
       {
           get
           {
               // Captures count only for activated documents that have a tile on this wall.
               // Documents that are open elsewhere are ignored.
               var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
               var videoDocumentViewModels = this.mainWindowViewModel.DocumentViewModels.OfType<DocumentViewModel>()
                   .Where(docViewModel => !(videoWallItemViewModels.FirstOrDefault(
                          wallItemViewModel => wallItemViewModel.DocumentModel == docViewModel.Model) == null)).Where(r => r.Activated).ToList();
               foreach(var documentViewModel in videoDocumentViewModels)
               {
                   var observableClipCollection =
                       documentViewModel.ClipsViewModel.ClipViewModels as ObservableCollection<ClipViewModel>;
                   // A clip that is Closing also counts as captured, so the user is asked before
                   // a clip that is still finishing gets dropped.
                   var startedClips = observableClipCollection.FirstOrDefault(
                       clipViewModel => clipViewModel.ClipState == ClipState.Opened || clipViewModel.ClipState == ClipState.Closing);
                   
                   if (startedClips != null)
                   {
                       return true;
                   }
               }
               return false;
           }
       }

       /// <summary>
       /// Determines if the user really wants to deactivate when video clips are captured
       /// </summary>
       /// <returns>true if user really wants to discard captured clips, false otherwise</returns>
       private bool DoesUserReallyWantToDeactivate()
       {
           bool reallyDoIt = true;
           // The dialog is shown only when something is recording. With no active capture,
           // deactivation goes ahead without a prompt.
           if (AnyClipsBeingCaptured)
           {
               var deactivationArg = new RequestDeactivationArg();
               FireDisplayDialog(deactivationArg);
               // RequestDeactivationArg starts out in whatever state it is constructed with, and
               // the dialog handler sets ForceDeactivation to record the user's choice.
               reallyDoIt = deactivationArg.ForceDeactivation;
           }
           return reallyDoIt;
       }

       /// <summary>
       /// Gets or sets a flag indicating if every video document should
       /// be activated.
       /// </summary>
       public bool ActivateAll
       {
           get
           {
               return this.activateAll;
           }

           set
           {
               if (this.activateAll != value)
               {
                   // When the user refuses to deactivate, activateAll stays true. The change
                   // notification below still fires, so a bound checkbox reads true again and
                   // snaps back.
                   if (value)
                   {
                       // ActivateAllDocuments and DeactivateAllDocuments set the activateAll field
                       // themselves. The property never assigns it directly.
                       this.ActivateAllDocuments();
                   }
                   else if (DoesUserReallyWantToDeactivate())
                   {
                       this.DeactivateAllDocuments();
                   }

                   this.OnPropertyChanged("ActivateAll");
               }
           }
       }

       /// <summary>
       /// Gets a command to remove a video wall item view model.
       /// </summary>
       public ICommand RemoveVideoItemCommand
       {
           get
           {
               if (this.removeVideoItemCommand == null)
               {
                   // Any parameter that is not a VideoWallItemViewModel becomes null and is
                   // ignored by OnRemoveVideoItemCommand.
                   this.removeVideoItemCommand = new RelayCommand((param) => this.OnRemoveVideoItemCommand(param as VideoWallItemViewModel));
               }

               return this.removeVideoItemCommand;
           }
       }

       /// <summary>
       /// Gets or sets the command to open an existing video wall document.
       /// </summary>
       public ICommand OpenCommand
       {
           get
           {
               if (this.openCommand == null)
               {
                   // When the parameter is a path, for example a recent-file entry, that file
                   // opens directly. A null or non-string parameter shows the open dialog instead.
                   this.openCommand = new RelayCommand((param) => this.OnOpenDocument(param as string));
               }

               return this.openCommand;
           }
       }

       /// <summary>
       /// Gets the command used to save the current document to the same location.
       /// </summary>
       public ICommand SaveCommand
       {
           get
           {
               if (this.saveCommand == null)
               {
                   this.saveCommand = new RelayCommand((param) => this.OnSaveCommand());
               }

               return this.saveCommand;
           }
       }

       /// <summary>
       /// Gets the command used to save the current document to a different location.
       /// </summary>
       public ICommand SaveAsCommand
       {
           get
           {
               if (this.saveAsCommand == null)
               {
                   this.saveAsCommand = new RelayCommand((param) => this.OnSaveAsCommand());
               }

               return this.saveAsCommand;
           }
       }

       /// <summary>
       /// Gets the title suitable for displaying in the views.
       /// </summary>
       public string Title
       {
           get
           {
               StringBuilder stringBuilder = new StringBuilder();
               // Example: with path C:\walls\lab.pipelinevideowall and unsaved changes, the result
               // is "Video Wall - lab.pipelinevideowall*".
               stringBuilder.Append("Video Wall");
               stringBuilder.Append(" - ");
               if (!string.IsNullOrEmpty(this.DocumentModel.Path))
               {
                   stringBuilder.Append(System.IO.Path.GetFileName(this.DocumentModel.Path));
               }
               else
               {
                   stringBuilder.Append("Untitled");
               }

               if (this.DocumentModel.IsDirty)
               {
                   stringBuilder.Append("*");
               }

               return stringBuilder.ToString();
           }
       }

       /// <summary>
       /// Gets or sets whether video wall items should be automatically
       /// activated.
       /// </summary>
       public bool? AutoActivate
       {
           get
           {
               return this.DocumentModel.AutoActivate;
           }

           set
           {
               // A cleared or indeterminate checkbox (null) is stored as false. The model only
               // holds plain true or false.
               this.DocumentModel.AutoActivate = value ?? false;
           }
       }

       /// <summary>
       /// Gets whether the document has been modified since it was loaded or created.
       /// </summary>
       public bool IsDirty
       {
           get
           {
               return this.DocumentModel.IsDirty;
           }
       }

       /// <summary>
       /// Gets the list of recently used files.
       /// </summary>
       public ReadOnlyObservableCollection<string> RecentDocuments
       {
           get
           {
               return this.MruList.RecentFiles;
           }
       }

       /// <summary>
       /// Gets a list of input bindings used for this view model.
       /// </summary>
       public List<InputBinding> InputBindings
       {
           get
           {
               return this.inputBindings;
           }
       }

       /// <summary>
       /// Gets a list of the command bindings used for this view model.
       /// </summary>
       public List<CommandBinding> CommandBindings
       {
           get
           {
               return this.commandBindings;
           }
       }

       /// <summary>
       /// Gets or sets the document model.
       /// </summary>
       private VideoWallDocumentModel DocumentModel
       {
           get
           {
               return this.documentModel;
           }

           set
           {
               // Assigning null or the same model does nothing, so the view model always has a
               // model once it has been constructed.
               if (this.documentModel != value && value != null)
               {
                   if (this.documentModel != null)
                   {
                       // The handlers are detached before the old model is disposed, so its
                       // teardown cannot call back into this view model.
                       this.documentModel.PropertyChanged -= this.OnDocumentModelPropertyChanged;
                       this.documentModel.VideoDocumentModels.CollectionChanged -= this.OnVideoDocumentModelsCollectionChanged;
                       this.documentModel.Dispose();
                   }

                   var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
                   // Old tiles are disposed and cleared. They are then rebuilt for the
                   // new model's documents.
                   foreach (VideoWallItemViewModel oldViewModel in videoWallItemViewModels.ToList())
                   {
                       oldViewModel.Dispose();
                   }

                   videoWallItemViewModels.Clear();
                   this.documentModel = value;

                   this.documentModel.PropertyChanged += this.OnDocumentModelPropertyChanged;
                   this.documentModel.VideoDocumentModels.CollectionChanged += this.OnVideoDocumentModelsCollectionChanged;
                   // A synthetic Add event for the whole list builds the tiles through the same
                   // path that handles live additions, keeping them in model order.
                   this.OnVideoDocumentModelsCollectionChanged(this.documentModel.VideoDocumentModels, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.documentModel.VideoDocumentModels.ToList()));
                   // The new model may hold a different height and auto-activate value, so bound
                   // views are told to re-read both.
                   this.OnPropertyChanged("VideoHeight");
                   this.OnPropertyChanged("AutoActivate");
               }
           }
       }

       #endregion
       #region Public methods

       /// <summary>
       /// Called when the document should be saved.
       /// </summary>
       public void ClearIsDirty()
       {
           this.DocumentModel.ClearIsDirty();
       }

       /// <summary>
       /// Called when the video wall document window is closed. 
       /// </summary>
       public void Closed()
       {
           // Inform main window view model that it's gone.
           this.mainWindowViewModel.VideoWallViewModel = null;

           // Unsubscribe to document model events.
           this.DocumentModel.PropertyChanged -= this.OnDocumentModelPropertyChanged;
           // Detaching the handlers here stops the disposed model from updating tiles that are
           // being disposed.
           this.DocumentModel.VideoDocumentModels.CollectionChanged -= this.OnVideoDocumentModelsCollectionChanged;
           this.DocumentModel.Dispose();

           // Dispose all view models.
           var videoWallItemViewModels = this.videoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           // The tile view models are disposed but left in the collection.
           foreach (VideoWallItemViewModel viewModel in videoWallItemViewModels)
           {
               viewModel.Dispose();
           }
       }

       /// <summary>
       /// Adds a new video wall item to the video wall.
       /// </summary>
       /// <param name="args">Arguments about the drop action.</param>
       public void AddVideoWallItem(DropRequestedEventArgs args)
       {
           if (this.CanAddWallItem(args))
           {
               var documentModel = args.ItemToDrop as DocumentModel;
               var neighbor = args.Neighbor as VideoWallItemViewModel;
               // A drop with no neighbor goes through with a null neighbor, and the item is
               // appended at the end.
               this.AddVideoWallItem(documentModel, neighbor, args.Position);
           }
       }

       /// <summary>
       /// Adds a new video wall item to the video wall.
       /// </summary>
       /// <param name="documentModel">Document model to use for the new video wall item.</param>
       public void AddVideoWallItem(DocumentModel documentModel)
       {
           // With no neighbor, the Next position has no effect and the document is appended.
           this.AddVideoWallItem(documentModel, null, Adorners.SlotPosition.After);
       }

       /// <summary>
       /// Moves a video item from one location to another.
       /// </summary>
       /// <param name="args">Arguments about the movement action.</param>
       public void MoveVideoWallItem(MoveItemEventArgs args)
       {
           if (this.CanMoveVideoWallItem(args))
           {
               var videoItem = args.Item as VideoWallItemViewModel;
               var neighbor = args.Neighbor as VideoWallItemViewModel;
               // The item is first removed from the model, which disposes its tile. Re-adding then
               // creates a fresh tile at the new slot, and the neighbor's index is looked up after
               // the removal.
               OnRemoveVideoItemCommand(videoItem);
               this.AddVideoWallItem(videoItem.DocumentModel, neighbor, args.Position);
           }
       }

       /// <summary>
       /// Converts the drag-n-dropped data into a view model.
       /// </summary>
       /// <param name="dataToConvert">Data to convert.</param>
       /// <param name="conversionType">Destination type of conversion.</param>
       /// <returns>ViewModel representing the converted data.</returns>
       public object ConvertDataObject(IDataObject dataToConvert, Type conversionType)
       {
           object convertedObject = null;
           // Only a DocumentModel payload is accepted. Any other dragged data converts to null.
           if (dataToConvert != null && dataToConvert.GetDataPresent(typeof(DocumentModel)))
           {
               convertedObject = dataToConvert.GetData(typeof(DocumentModel));
           }

           return convertedObject;
       }

       /// <summary>
       /// Determines if the dragged data can be dropped here.
       /// </summary>
       /// <param name="data">Data to test for drop ability</param>
       /// <returns>True if it can be dropped, false otherwise.</returns>
       public bool CanDropData(IDataObject data)
       {
           // Unlike ConvertDataObject, this does not guard against null data.
           return data.GetDataPresent(typeof(DocumentModel));
       }

       /// <summary>
       /// Change which document model is associated with the video item.
       /// </summary>
       /// <param name="videoItem">Video item to update.</param>
       /// <param name="filePath">Path to the document to associate with the new document model.</param>
       public void UpdateVideoItemDocument(VideoWallItemViewModel videoItem, string filePath)
       {
           if (this.CanUpdateVideoItem(videoItem, filePath))
           {
               // First see if this video wall item already exists..
               var videoWallItemViewModel = from viewModel in this.VideoWallItemCollectionView.SourceCollection.OfType<VideoWallItemViewModel>()
                                            where viewModel.DocumentModel.Path == filePath && !(viewModel.DocumentModel is Model.NullDocumentModel)
                                            select viewModel;
               VideoWallItemViewModel itemAlreadyExists = videoWallItemViewModel.FirstOrDefault();
               if (itemAlreadyExists != null)
               {
                   // Just "wiggle" it..
                   WiggleVideoItem(itemAlreadyExists);
               }
               else
               {
                   // Find index of item in document..
                   var videoWallVideo = from v in DocumentModel.Document.Videos where v.Path.Value.ToWindowsPath() == videoItem.DocumentModel.Path select v;
                   VideoWallVideo docVideo = videoWallVideo.FirstOrDefault();
                   // When no entry matches, docVideo is null and the index is -1. The assignment
                   // below then throws, and the error is reported as an add failure.
                   int documentIndex = DocumentModel.Document.Videos.IndexOf(docVideo);

                   VideoWallVideo newVideo = VideoWallVideo.VideoWallVideoFromPath(filePath);

                   try
                   {
                       // Change document to new path..
                       DocumentModel.Document.Videos[documentIndex] = newVideo;
                   }
                   catch (Exception e)
                   {
                       var exception = new Exception(string.Format("Could not open {0}.", filePath), e);
                       OnAddVideoWallItemFailed(exception);
                   }
               }
           }
       }

       #endregion
       #region Private properties

       /// <summary>
       /// Gets the list of recently used files.
       /// </summary>
       private MostRecentFiles MruList
       {
           get
           {
               if (this.mruList == null)
               {
                   // The list is created only on first use, under the "RecentVideoWalls" key,
                   // which keeps it apart from other recent-file lists.
                   this.mruList = new MostRecentFiles("RecentVideoWalls");
                   NotifyCollectionChangedEventHandler eventHandler = (sender, args) =>
                       {
                           // A change in the list is reported as a change of RecentDocuments, so
                           // menus bound to that property refresh.
                           this.OnPropertyChanged(new PropertyChangedEventArgs("RecentDocuments"));
                       };
                   ((INotifyCollectionChanged)this.mruList.RecentFiles).CollectionChanged += eventHandler;
                   // This notification is raised once at creation, because views that bound before
                   // the list existed need to re-read it.
                   this.OnPropertyChanged(new PropertyChangedEventArgs("RecentDocuments"));
               }

               return this.mruList;
           }
       }

       #endregion
       #region Event Handlers and Methods

       /// <summary>
       /// Fires the event indicating that the documents must be saved.
       /// </summary>
       protected void OnDocumentsMustBeSaved()
       {
           if (this.DocumentsMustBeSaved != null)
           {
               this.DocumentsMustBeSaved(this, new EventArgs());
           }
       }

       /// <summary>
       /// Requests that unsaved changes are discarded
       /// </summary>
       /// <returns>Whether the request is accepted or not</returns>
       protected bool OnRequestDiscardUnsavedChanges()
       {
           // With no subscriber, the default is to keep the unsaved changes, so opening another
           // wall is refused.
           var accepted = false;
           if (this.RequestDiscardUnsavedChanges != null)
           {
               var arg = new YesNoArgs();
               this.RequestDiscardUnsavedChanges(this, arg);
               accepted = arg.Yes;
           }

           return accepted;
       }

       /// <summary>
       /// Fires the event indicating that the open of a file failed.
       /// </summary>
       /// <param name="error">Exception indicating why the add failed.</param>
       protected void OnOpenVideoWallFailed(Exception error)
       {
           if (this.OpenVideoWallFailed != null)
           {
               this.OpenVideoWallFailed(this, new ErrorEventArgs(error));
           }
       }

       /// <summary>
       /// Fires the event indicating that the adding of a video wall item failed.
       /// </summary>
       /// <param name="error">Exception indicating why the add failed.</param>
       protected void OnAddVideoWallItemFailed(Exception error)
       {
           if (this.AddVideoWallItemFailed != null)
           {
               this.AddVideoWallItemFailed(this, new ErrorEventArgs(error));
           }
       }

       /// <summary>
       /// Called when the open command is executed to open an existing video wall document.
       /// </summary>
       /// <param name="filePath">Path to the file to open.</param>
       private void OnOpenDocument(string filePath)
       {
           string pathToOpen = filePath;
           if (string.IsNullOrEmpty(pathToOpen))
           {
               pathToOpen = this.ShowOpenFileDialog();
           }

           if (!string.IsNullOrEmpty(pathToOpen))
           {
               this.OpenFile(pathToOpen);
           }
       }

       /// <summary>
       /// Called when the save command is executed to save the video wall document.
       /// </summary>
       private void OnSaveCommand()
       {
           // If the user cancels the dialog, Path becomes empty and Save below does nothing.
           if (string.IsNullOrEmpty(this.DocumentModel.Path))
           {
               this.DocumentModel.Path = this.ShowSaveFileDialog();
           }

           this.Save(this.DocumentModel.Path);
       }

       /// <summary>
       /// Called when the save as command is executed to save the document model.  If any of the 
       /// video docs are dirty then a save dialog is raised.
       /// </summary>
       private void OnSaveAsCommand()
       {
           // Every video document must be saved before the wall can be saved, because the wall
           // stores each video's path.
           bool videoDocIsDirty = this.DocumentModel.VideoDocumentModels.Where(docModel => docModel.IsDirty).Count() > 0;
           if (videoDocIsDirty)
           {
               this.OnDocumentsMustBeSaved();
           }
           else
           {
               string filePath = this.ShowSaveFileDialog();
               this.Save(filePath);
           }
       }

      /// <summary>
       /// Called whenever a property on the document model changes.
       /// </summary>
       /// <param name="sender">Object that raised this event.</param>
       /// <param name="e">Event arguments about the properties that changed.</param>
       private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
       {
           // Path and IsDirty both change the title, for example by adding or removing the
           // trailing "*".
           if (e.PropertyName == "Path")
           {
               this.OnPropertyChanged("Title");
           }
           else if (e.PropertyName == "IsDirty")
           {
               this.OnPropertyChanged("Title");
               this.OnPropertyChanged("IsDirty");
           }
           else if (e.PropertyName == "VideoHeight")
           {
               this.OnPropertyChanged("VideoHeight");
           }
           else if (e.PropertyName == "AutoActivate")
           {
               this.OnPropertyChanged("AutoActivate");
           }
       }

       /// <summary>
       /// Called whenever the collection of video models changes.
       /// </summary>
       /// <param name="sender">Object that raised this event.</param>
       /// <param name="e">Event arguments about the video models that changed.</param>
       private void OnVideoDocumentModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
       {
           if (e.Action == NotifyCollectionChangedAction.Add)
           {
               // Remove and Replace are handled here. Move and Reset events are ignored, so a
               // Reset would leave the tiles out of step with the model.
               this.MakeVideoItemViewModels(e.NewItems.OfType<DocumentModel>());
           }
           else if (e.Action == NotifyCollectionChangedAction.Remove)
           {
               this.RemoveVideoItemViewModels(e.OldItems.OfType<DocumentModel>());
           }
           else if (e.Action == NotifyCollectionChangedAction.Replace)
           {
               // Replace handles only the new items. The old tile at that index is overwritten and
               // is not disposed.
               this.ReplaceVideoItemViewModels(e.NewItems.OfType<DocumentModel>());
           }
       }

       /// <summary>
       /// Activates every inactive document that is shown on the video wall.
       /// </summary>
       private void ActivateAllDocuments()
       {
           var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           // A document counts only if one of this wall's tiles refers to its model.
           // Already-active documents are skipped, so none is activated twice.
           var documentsToBeActivated = this.mainWindowViewModel.DocumentViewModels.OfType<DocumentViewModel>()
                                            .Where(docViewModel => 
                                                (videoWallItemViewModels.FirstOrDefault(
                                                    wallItemViewModel => wallItemViewModel.DocumentModel == docViewModel.Model) !=
                                                 null)
                                                && !docViewModel.Activated).ToList();
           foreach (var documentViewModel in documentsToBeActivated)
           {   
               documentViewModel.Activated = true;
           }
           this.activateAll = true;
       }

       /// <summary>
       /// Forces every active document that is shown on the video wall to deactivate.
       /// </summary>
       private void DeactivateAllDocuments()
       {
           var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           var documentsToBeDeactivated =
               this.mainWindowViewModel.DocumentViewModels.OfType<DocumentViewModel>().Where(
                   docViewModel =>
                   videoWallItemViewModels.FirstOrDefault(
                       wallItemViewModel => wallItemViewModel.DocumentModel == docViewModel.Model) != null).Where(
                           r => r.Activated).ToList();
           // ForceDeactivate is used here, not Activated = false. Any capture prompt has already
           // been shown once in ActivateAll.
           foreach (var documentViewModel in documentsToBeDeactivated)
           {
               documentViewModel.ForceDeactivate();
           }

           this.activateAll = false;
       }

       /// <summary>
       /// Called when the remove command is called for a video item.
       /// </summary>
       /// <param name="videoItem">Video item to remove.</param>
       private void OnRemoveVideoItemCommand(VideoWallItemViewModel videoItem)
       {
           if (videoItem != null)
           {
               // Removing the item from the model raises a Remove event, which disposes every tile
               // for that document.
               this.DocumentModel.VideoDocumentModels.Remove(videoItem.DocumentModel);
           }
       }

       /// <summary>
       /// Determines if the drag-n-drop data can be added to the wall.
       /// </summary>
       /// <param name="args">Data to test.</param>
       /// <returns>True if it can be added, false otherwise.</returns>
       private bool CanAddWallItem(DropRequestedEventArgs args)
       {
           bool addIt = false;
           if (args != null)
           {
               bool itemToDropCorrectType = args.ItemToDrop is DocumentModel;
               // A missing neighbor is allowed and means the item goes at the end. A neighbor of
               // any other type rejects the drop.
               bool neighborCorrectType = args.Neighbor != null ? args.Neighbor is VideoWallItemViewModel : true;
               addIt = itemToDropCorrectType ? neighborCorrectType : false;
           }

           return addIt;
       }

       /// <summary>
       /// Determines if we can move the dragged data.
       /// </summary>
       /// <param name="args">Movement data.</param>
       /// <returns>True if move can take place, false otherwise.</returns>
       private bool CanMoveVideoWallItem(MoveItemEventArgs args)
       {
           bool canMove = false;
           if (args != null)
           {
               canMove = args.Item is VideoWallItemViewModel;
               if (args.Neighbor != null)
               {
                   canMove &= args.Neighbor is VideoWallItemViewModel;
               }

               // Dropping an item onto itself is refused.
               canMove &= !(args.Item == args.Neighbor);
               canMove &= this.VideoWallItemCollectionView.Contains(args.Item);
               // A null neighbor is allowed by the check above but fails this containment test, so
               // a move always needs a tile as its target.
               canMove &= this.VideoWallItemCollectionView.Contains(args.Neighbor);
           }

           return canMove;
       }

       /// <summary>
       /// Adds a new video item to the wall.
       /// </summary>
       /// <param name="item">Item to add.</param>
       /// <param name="neighbor">Item this new item will be adjacent to.</param>
       /// <param name="position">Position from the neighbor for this new item.</param>
       private void AddVideoWallItem(DocumentModel item, VideoWallItemViewModel neighbor, Adorners.SlotPosition position)
       {
           // If video document doesn't already exist, add it..
           var videoDocModels = this.DocumentModel.VideoDocumentModels;
           var filteredVideoDocumentModels = this.DocumentModel.VideoDocumentModels.Where(docModel => docModel == item);
           // A document already on the wall is never added again. Instead its tile wiggles to show
           // where it is.
           bool videoDocModelCanBeAdded = filteredVideoDocumentModels.Count() == 0;
           // Documents without a path are refused, because the wall file stores the documents by
           // path.
           if (!this.DocumentHasPath(item))
           {
               OnAddVideoWallItemFailed(new Exception("You must save your document before you can add it to the Video Wall."));
               return;
           }

           if (videoDocModelCanBeAdded)
           {
               int insertionPoint = -1;
               if (neighbor != null)
               {
                   insertionPoint = videoDocModels.IndexOf(neighbor.DocumentModel);
                   // Example: a neighbor at index 2 with Next gives 3, and with any other position
                   // gives 2, which places the item before the neighbor.
                   if (position == Obratia.Soa.Application.Pipeline.Adorners.SlotPosition.After)
                   {
                       insertionPoint++;
                   }

                   // An index past the end is turned into an append, because Insert at Count is
                   // valid but this way the same code path handles both cases.
                   if (insertionPoint >= videoDocModels.Count)
                   {
                       insertionPoint = -1;
                   }
               }

               // -1 indicates to append doc to end of collection..
               if(insertionPoint != -1)
               {
                   videoDocModels.Insert(insertionPoint, item);
               }
               else
               {
                   videoDocModels.Add(item);
               }
           }
           else
           {
               var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
               VideoWallItemViewModel videoWallItemViewModel = videoWallItemViewModels.FirstOrDefault(viewModel => viewModel.DocumentModel == item);
               WiggleVideoItem(videoWallItemViewModel);
           }
       }

       /// <summary>
       /// Determines if a file name is valid..
       /// </summary>
       private bool DocumentHasPath(DocumentModel document)
       {
           return !string.IsNullOrEmpty(document.Path);
       }
       /// <summary>
       /// Make a video item view model from a document model , and add it to video wall item view models collection..
       /// </summary>
       private void MakeVideoItemViewModels(IEnumerable<DocumentModel> newDocumentModels)
       {
           var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           foreach (var docModel in newDocumentModels)
           {
               VideoWallItemViewModel viewModel = MakeVideoItemViewModel(docModel);
               // The model index is used because the tiles mirror the model order, and each new
               // document is already in the model when the Add event fires.
               int vidDocIndex = this.DocumentModel.VideoDocumentModels.IndexOf(docModel);
               videoWallItemViewModels.Insert(vidDocIndex, viewModel);
           }
       }

       /// <summary>
       /// Make a video item view model from a document model and substitute it for all video wall item view models that
       /// correspond to the document model.
       /// </summary>
       private void ReplaceVideoItemViewModels(IEnumerable<DocumentModel> documentModels)
       {
           var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           foreach (DocumentModel docModel in documentModels)
           {
               int vidDocIndex = this.DocumentModel.VideoDocumentModels.IndexOf(docModel);
               try
               {
                   VideoWallItemViewModel viewModel = MakeVideoItemViewModel(docModel);
                   // If the document is not in the model, the index is -1 and setting it throws
                   // ArgumentOutOfRangeException, which is traced below.
                   videoWallItemViewModels[vidDocIndex] = viewModel;
                   // The new document starts inactive, so when "activate all" is on it is
                   // activated again.
                   if (ActivateAll)
                   {
                       this.ActivateAllDocuments();
                   }
               }
               catch (ArgumentOutOfRangeException)
               {
                   System.Diagnostics.Trace.WriteLineIf(
                    PipelineControl.TraceError,
                    string.Format("Video Wall: Failed to replace a video item, argument out of range!"));
               }
           }
       }

       /// <summary>
       /// Remove each video wall item view model that corresponds to each document model in input collection.
       /// </summary>
       /// <param name="removedDocumentModels">Collection of document models.</param>
       private void RemoveVideoItemViewModels(IEnumerable<DocumentModel> removedDocumentModels)
       {
           var videoWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
           foreach (var videoDocModelToRemove in removedDocumentModels)
           {
               // ToList takes a snapshot, so removing from the collection does not disturb the
               // enumeration.
               var affectedViewModels = videoWallItemViewModels.Where(videoItemViewModel => videoItemViewModel.DocumentModel == videoDocModelToRemove).ToList();
               foreach (VideoWallItemViewModel viewModel in affectedViewModels)
               {
                   videoWallItemViewModels.Remove(viewModel);
                   viewModel.Dispose();
               }
           }
       }

       /// <summary>
       /// Asks user for the file to open for a video wall document.
       /// </summary>
       /// <returns>Path to the file selected by the user.</returns>
       private string ShowOpenFileDialog()
       {
           var filePathToOpen = string.Empty;
           if (this.RequestShowOpenFileDialog != null)
           {
               // The same extension and filter are used for open and save, so saved walls always
               // show up in the open dialog.
               var args = new FileDialogArgs("pipelinevideowall", "Pipeline Video Wall file (*.pipelinevideowall)|*.pipelinevideowall");
               this.RequestShowOpenFileDialog(this, args);
               filePathToOpen = args.FilePathToChosen;
           }

           return filePathToOpen;
       }

       /// <summary>
       /// Asks user where the video wall document should be saved.
       /// </summary>
       /// <returns>Path for where the file should be saved.</returns>
       private string ShowSaveFileDialog()
       {
           var filePath = string.Empty;
           if (this.RequestShowSaveDialog != null)
           {
               var args = new FileDialogArgs("pipelinevideowall", "Pipeline Video Wall file (*.pipelinevideowall)|*.pipelinevideowall");
               // AddExtension makes the dialog append .pipelinevideowall when the user types a
               // name without it.
               args.AddExtension = true;
               this.RequestShowSaveDialog(this, args);
               filePath = args.FilePathToChosen;
           }

           return filePath;
       }

       /// <summary>
       /// Saves the document model to the given file path.
       /// </summary>
       /// <param name="filePath">The path to save the document to.</param>
       private void Save(string filePath)
       {
           bool videoDocIsDirty = this.DocumentModel.VideoDocumentModels.Where(docModel => docModel.IsDirty).Count() > 0;
           if (videoDocIsDirty)
           {
               this.OnDocumentsMustBeSaved();
           }
           else
           {
               if (!string.IsNullOrEmpty(filePath))
               {
                   this.DocumentModel.Save(filePath);
                   // The file joins the recent list only after the save succeeds.
                   this.MruList.Add(filePath);
               }            
           }
       }

       /// <summary>
       /// Opens the video wall document at the given file path.
       /// </summary>
       /// <param name="filePath">Path to the file to open.</param>
       private void OpenFile(string filePath)
       {
           bool areYouSure = true;
           bool isDirty = this.DocumentModel.IsDirty;
           if (isDirty)
           {
               bool answer = this.OnRequestDiscardUnsavedChanges();
               areYouSure = answer;
           }

           if (areYouSure)
           {
               try
               {
                   this.DeserializeDocument(filePath);
                   this.MruList.Add(filePath);

                   // OfType never returns null, so this test always passes.
                   var videoWallItemViewModels = this.videoWallItemCollectionView.OfType<VideoWallItemViewModel>();
                   if (videoWallItemViewModels != null)
                   {
                       foreach (VideoWallItemViewModel itemViewModel in videoWallItemViewModels)
                       {
                           var docModel = itemViewModel.DocumentModel;
                           // Each video's format, resolution and frame rate are re-applied from
                           // its stored document so its capture settings take effect after the
                           // load.
                           docModel.UpdateVideo(docModel.Document.Video.Format, docModel.Document.Video.VerticalResolution, docModel.Document.Video.HorizontalResolution, docModel.Document.Video.FrameRate);
                       }
                   }

                   // With auto-activate on, every tile is started and no capture prompt is shown,
                   // because activation never asks.
                   if (this.DocumentModel.AutoActivate)
                   {
                       this.ActivateAllDocuments();
                       this.OnPropertyChanged("ActivateAll");
                   }
               }
               catch (Exception exception)
               {
                   // Any failure during load is reported through the failure event. By that point
                   // the previous wall may already have been replaced.
                   OnOpenVideoWallFailed(exception);
               }
           }
       }

       /// <summary>
       /// Instantiate new video wall document.
       /// </summary>
       /// <param name="filePath">Path to the file to open.</param>
       private void DeserializeDocument(string filePath)
       {
           FileInfo fileInfo = new FileInfo(filePath);
           var obj = Obratia.Soa.Vocabulary.Document.Deserialize(typeof(VideoWallDocument), fileInfo);
           var videoWallDocument = obj as VideoWallDocument;
           // When the file does not hold a VideoWallDocument, the cast yields null and the
           // DocumentModel setter ignores it, but setting Path below still touches the old model.
           this.DocumentModel = new VideoWallDocumentModel(videoWallDocument, this.mainWindowViewModel.Model);
           this.DocumentModel.Path = filePath;
           // Setting Path marks the model dirty, so the flag is cleared afterward and a freshly
           // opened wall shows no "*".
           this.DocumentModel.ClearIsDirty();
       }

       /// <summary>
       /// Determines if you can replace the document associated with 
       /// a video wall item view model with a new document.
       /// </summary>
       /// <param name="videoItem">Video item to replace the document.</param>
       /// <param name="filePath">Path to the new document to associate with the video item.</param>
       /// <returns>True if we can update it, false otherwise.</returns>
       private bool CanUpdateVideoItem(VideoWallItemViewModel videoItem, string filePath)
       {
           var viewModels = from vm in this.VideoWallItemCollectionView.SourceCollection.OfType<VideoWallItemViewModel>()
                            where vm == videoItem
                            select vm;

           bool isNullDocument = videoItem.DocumentModel is Model.NullDocumentModel;
           bool documentExists = System.IO.File.Exists(filePath);

           if (viewModels.Count() > 0)
           {
               // Only placeholder tiles can be given a new file. A tile that already has a real
               // document cannot be repointed.
               if (isNullDocument)
               {
                   return documentExists;
               }
           }

           return false;
       }



       /// <summary>
       /// Called when an existing video item view model is called over..
       /// </summary>>
       /// <param name="viewModelToWiggle">View model to "wiggle".</param>
       private void WiggleVideoItem(VideoWallItemViewModel viewModelToWiggle)
       {
           if (viewModelToWiggle != null)
           {
               // Only tiles still on this wall wiggle. A stale reference is ignored.
               bool canWiggleIt = this.VideoWallItemCollectionView.SourceCollection.OfType<VideoWallItemViewModel>()
                .Where(viewModel => viewModel == viewModelToWiggle).ToList().Count > 0;
               if (canWiggleIt)
               {
                   viewModelToWiggle.WiggleVideoItem();
               }
           }
       }

       /// <summary>
       /// Creates a new video wall item view model for the given document model.
       /// </summary>
       /// <param name="docModel">Document model used to create the new video wall item view model.</param>
       /// <returns>New video wall item view model.</returns>
       private VideoWallItemViewModel MakeVideoItemViewModel(DocumentModel docModel)
      {
           // A new tile takes the wall's current height, so it matches the tiles already shown.
           var videoWallItemViewModel = new VideoWallItemViewModel(docModel) { ImageSourceHeight = this.VideoHeight };
           return videoWallItemViewModel;
       }

       public bool ManualStartStop
       {
           get { return manualStartStop; }
           set
           {
               // No equality check is made, so setting the same value again re-issues start or
               // stop to every trigger document on the wall.
               manualStartStop = value;
               var sourceWallItemViewModels = this.VideoWallItemCollectionView.SourceCollection as ObservableCollection<VideoWallItemViewModel>;
               var docViewModelsInWall =
                   this.mainWindowViewModel.DocumentViewModels.OfType<TriggerDocumentViewModel>().Where(
                       docViewModel => sourceWallItemViewModels.FirstOrDefault(
                           wallItemViewModel => wallItemViewModel.DocumentModel == docViewModel.Model) !=
                                       null).ToList();

               foreach (var documentViewModel in docViewModelsInWall)
               {
                   if (value == true)
                   {
                       // A document that is already recording manually is not started a second
                       // time. Stop, however, is sent to all of them.
                       if (!documentViewModel.ManualStartStop)
                       {
                           documentViewModel.StartManualClip();
                       }
                   }
                   else
                   {
                       documentViewModel.StopManualClip();
                   }
               }

               this.OnPropertyChanged("ManualStartStop");
           }
       }

       public System.Windows.Input.ICommand ManualStartCommand
       {
           get
           {
               if (manualStartCommand == null)
               {
                   this.manualStartCommand = new RelayCommand((parameter) => this.OnManualStart(), (parameter) => this.OnCanManualStartOrStop());
               }
               return manualStartCommand;
           }
       }

       public System.Windows.Input.ICommand ManualStopCommand
       {
           get
           {
               if (manualStopCommand == null)
               {
                   this.manualStopCommand = new RelayCommand((parameter) => this.OnManualStop(), (parameter) => this.OnCanManualStartOrStop());
               }
               return manualStopCommand;
           }
       }

       private void OnManualStart()
       {
           if (OnCanManualStartOrStop())
           {
               ManualStartStop = true;
           }
       }

       private void OnManualStop()
       {
           if (OnCanManualStartOrStop())
           {
               ManualStartStop = false;
           }
       }

       private bool OnCanManualStartOrStop()
       {
           return true;
       }

       /// <summary>
       /// Selecting a tile also selects the matching document in the main window's document list.
       /// </summary>
       private void OnVideoWallItemCollectionViewCurrentChanged(object sender, EventArgs e)
       {
           VideoWallItemViewModel currWallItem = VideoWallItemCollectionView.CurrentItem as VideoWallItemViewModel;
           if (currWallItem != null)
           {
               var videoCollectionView = mainWindowViewModel.DocumentViewModels as DisposableCollectionView<DocumentViewModel>;
               if (videoCollectionView != null)
               {
                   var videoWallSourceCollection = videoCollectionView.SourceCollection as ObservableCollection<DocumentViewModel>;
                   var docViewModel = videoWallSourceCollection.FirstOrDefault(viewModel => viewModel.Model == currWallItem.DocumentModel);
                   if (docViewModel != null)
                   {
                       videoCollectionView.MoveCurrentTo(docViewModel);
                   }
               }
           }
       }

       private void OnActivateWallItem(object sender, ExecutedRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           ActivateWallItem(itemViewModel, true);
           e.Handled = true;
       }

       private void CanActivateWallItem(object sender, CanExecuteRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           DocumentViewModel vm = GetDocumentViewModel(itemViewModel);
           // CanExecute stays at its default false unless a document is found and is inactive.
           if (vm != null && !vm.Activated)
           {
               e.CanExecute = true;
           }

           e.Handled = true;
       }

       private void OnDeactivateWallItem(object sender, ExecutedRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           ActivateWallItem(itemViewModel, false);
           e.Handled = true;
       }

       private void CanDeactivateWallItem(object sender, CanExecuteRoutedEventArgs e)
       {
           // This reuses the activate check and inverts it. Deactivate is allowed only when a
           // document exists and activate is not allowed, which means the document is active.
           CanActivateWallItem(sender, e);
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           DocumentViewModel vm = null;
           if(itemViewModel != null)
           {
               vm = GetDocumentViewModel(itemViewModel);
           }
           // Handled is already set by CanActivateWallItem.
           e.CanExecute = (e.CanExecute == false) && vm != null;
       }

       private void OnStartCapture(object sender, ExecutedRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           StartCapture(itemViewModel, true);
           e.Handled = true;
       }

       private void CanStartCapture(object sender, CanExecuteRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           DocumentViewModel vm = GetDocumentViewModel(itemViewModel);
           if (vm != null && vm.Activated)
           {
               TriggerDocumentViewModel triggerVm = vm as TriggerDocumentViewModel;
               if (triggerVm != null && !triggerVm.ManualStartStop)
               {
                   // Start is offered only for an active trigger document that is not recording
                   // yet, and only when manual recording is enabled on it.
                   e.CanExecute = triggerVm.ManualEnabled;
               }
           }
           e.Handled = true;
       }

       private void OnStopCapture(object sender, ExecutedRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           StartCapture(itemViewModel, false);
           e.Handled = true;
       }

       private void CanStopCapture(object sender, CanExecuteRoutedEventArgs e)
       {
           var itemViewModel = e.Parameter as VideoWallItemViewModel;
           DocumentViewModel vm = GetDocumentViewModel(itemViewModel);
           if (vm != null && vm.Activated)
           {
               TriggerDocumentViewModel triggerVm = vm as TriggerDocumentViewModel;
               // Stop is offered only while that trigger document is recording manually.
               if (triggerVm != null && triggerVm.ManualStartStop)
               {
                   e.CanExecute = true;
               }
           }
           e.Handled = true;
       }

       private void ActivateWallItem(VideoWallItemViewModel wallItem, bool activate)
       {
           if (wallItem != null)
           {
               var collectionView = mainWindowViewModel.DocumentViewModels as DisposableCollectionView<DocumentViewModel>;
               if (collectionView != null)
               {
                   var sourceCollection = collectionView.SourceCollection as ObservableCollection<DocumentViewModel>;
                   if (sourceCollection != null)
                   {
                       DocumentViewModel vm = sourceCollection.FirstOrDefault(docVm => docVm.Model == wallItem.DocumentModel);
                       if (vm != null)
                       {
                           // This sets Activated directly, so a wall item is deactivated without
                           // the capture prompt and without force.
                           vm.Activated = activate;
                       }
                   }
               }
           }
       }

       /// <summary>
       /// Start/stop capture.
       /// </summary>
       /// <param name="wallItem">Video wall item whose document starts or stops capturing.</param>
       /// <param name="startCapture">True to start the capture, false to stop it.</param>
       private void StartCapture(VideoWallItemViewModel wallItem, bool startCapture)
       {
           if (wallItem != null)
           {
               var collectionView = mainWindowViewModel.DocumentViewModels as DisposableCollectionView<DocumentViewModel>;
               var sourceCollection = collectionView.SourceCollection as ObservableCollection<DocumentViewModel>;
               // The CanExecute check above is expected to have found this document. Here a
               // missing document or a different list type would throw.
               DocumentViewModel vm = sourceCollection.FirstOrDefault(docVm => docVm.Model == wallItem.DocumentModel);
               if (vm.Activated)
               {
                   TriggerDocumentViewModel triggerVm = vm as TriggerDocumentViewModel;
                   if (triggerVm != null)
                   {
                       triggerVm.ManualStartStop = startCapture;  // Setting this property to true starts the capture.
                   }
               }
           }
       }

       private DocumentViewModel GetDocumentViewModel(VideoWallItemViewModel itemViewModel)
       {
           DocumentViewModel docViewModel = null;
           if (itemViewModel != null)
           {
               var collectionView = mainWindowViewModel.DocumentViewModels as DisposableCollectionView<DocumentViewModel>;
               if (collectionView != null)
               {
                   var sourceCollection = collectionView.SourceCollection as ObservableCollection<DocumentViewModel>;
                   docViewModel = sourceCollection.FirstOrDefault(docVm => docVm.Model == itemViewModel.DocumentModel);
               }
           }
           return docViewModel;
       }

       #endregion

       // IDisposable

       public void Dispose()
       {
           this.Dispose(true);
           GC.SuppressFinalize(this);
       }

       private void Dispose(bool disposing)
       {
           if (!this.disposed)
           {
               if (disposing)
               {
                   // Only the selection handler is detached. The class command bindings registered
                   // in the constructor stay in place.
                   VideoWallItemCollectionView.CurrentChanged -= OnVideoWallItemCollectionViewCurrentChanged;
               }
               disposed = true;
           }
       }  // end method Dispose()
   }  // end VideoWallViewModel class
}
