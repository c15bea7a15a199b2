/*
 * Provides the shared base for container settings view models, plus a factory that picks the
 * concrete one from the container's runtime type. The base keeps the container and fills in
 * default storage and temp paths on first read, writing them back into the container. It tracks
 * file buffering as whether the container's storage model is NAS. Subclasses supply
 * UpdateStorageModel and SupportsFileBuffering. PropertiesChanged, called from the constructor,
 * seeds the buffering flag and announces the shared properties.
 */
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using Obratia.Soa.Application.Pipeline.Model;

    /// <summary>
    /// Base view model type for container options.
    /// </summary>
    public abstract class ContainerSettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Factory method for FileTranslators, allows a model level set of containers without add ons
        /// </summary>
        /// <param name="container">SOA Container</param>
        /// <returns>ContainerSettingsViewModel instance</returns>
        public static ContainerSettingsViewModel CreateViewModel(Container container)
        {
            // Type tests run in order and the first match wins; any other container type, or null,
            // returns null, so callers must check the result.
            if (container is MxfAvidContainer)
            {
                return new AvidMxfContainerSettingsViewModel(container as MxfAvidContainer);
            }
            else if (container is MxfGenericContainer)
            {
                return new MxfGenericContainerSettingsViewModel(container as MxfGenericContainer);
            }
            else if (container is MxfAtomContainer)
            {
                return new MxfAtomContainerSettingsViewModel(container as MxfAtomContainer);
            }
            else if (container is MovContainer)
            {
                return new MovContainerSettingsViewModel(container as MovContainer);
            }
            else if (container is TifoContainer)
            {
                return new TifoContainerSettingsViewModel(container as TifoContainer);
            }
            else if (container is EssenceContainer)
            {
                return new EssenceContainerSettingsViewModel(container as EssenceContainer);
            }
            else if (container is SV3Container)
            {
                return new SV3ContainerSettingsViewModel(container as SV3Container);
            }
                
            return null;
        }

        /// <summary>
        /// Called from PropertiesChanged and again after FileBuffering changes.
        /// </summary>
        public abstract void UpdateStorageModel();

        public abstract bool SupportsFileBuffering { get; }

        private Container container;
        /// <summary>
        /// The raw buffering choice; FileBuffering reports it only when SupportsFileBuffering is
        /// true.
        /// </summary>
        protected bool fileBuffering;


        /// <summary>
        /// PropertiesChanged is virtual, so a subclass override runs here before that subclass's
        /// constructor body.
        /// </summary>
        public ContainerSettingsViewModel(Container container)
        {
            this.container = container;
            this.PropertiesChanged();
        }

        public Container Container
        {
            get
            {
                return this.container;
            }
        }
        
        public virtual string FriendlyName
        {
            get
            {
                return this.container.Name;
            }
        }
        
        public virtual void PropertiesChanged()
        {
            this.fileBuffering = this.container.StorageModel == Obratia.Soa.Pipeline.StorageModel.NAS;
            this.UpdateStorageModel();
            this.OnPropertyChanged("FileBuffering");
            this.OnPropertyChanged("StoragePath");
            this.OnPropertyChanged("TempPath");
        }
        
        public virtual string FileLocationDisplayString
        {
            get
            {
                return "File Location";
            }
        }
        
        public string StoragePath
        {
            get
            {
                if (string.IsNullOrEmpty(this.container.Path))
                {
                    // A missing container path falls back to the options default, and then to the
                    // user's documents folder, which is also saved as the options default. The
                    // chosen path is written into the container, so reading this getter changes
                    // the model.
                    var path = MainModel.OptionsModel.DefaultContainerStoragePath;
                    if (string.IsNullOrEmpty(path))
                    {
                        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                        MainModel.OptionsModel.DefaultContainerStoragePath = path; 
                    }
                    this.container.Path = path;
                }
        
                return this.container.Path;
            }
            set
            {
                this.container.Path = value;
                this.OnPropertyChanged("StoragePath");
            }
        }
        
        public string TempPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.container.TempPath))
                {
                    // An empty temp path is replaced by the system temp folder, which is then
                    // stored in the container.
                    var path = System.IO.Path.GetTempPath();
                    this.container.TempPath = path;
                }
        
                return this.container.TempPath;
            }
            set
            {
                this.container.TempPath = value;
                this.OnPropertyChanged("TempPath");
            }
        }

        public virtual bool FileBuffering
        {
            get
            {
                return this.fileBuffering && this.SupportsFileBuffering;
            }
            set
            {
                // Compares against the raw field, not the getter. On a view model that does not
                // support buffering, setting true stores it and raises the notification, yet the
                // getter still returns false.
                if (this.fileBuffering != value)
                {
                    this.fileBuffering = value;
                    this.OnPropertyChanged("FileBuffering");
                    // The subclass update runs after the notification, with the field already
                    // holding the new value.
                    this.UpdateStorageModel();
                }
            }
        }
        
        /// <summary>
        /// Defaults to allowing save; AvidMxfContainerSettingsViewModel narrows it to require both
        /// paths.
        /// </summary>
        public virtual bool CanSaveSettings
        {
         	get
            {
                return true;
            }
        }


    }
}
