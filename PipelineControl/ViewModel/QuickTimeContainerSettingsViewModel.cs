/*
 * Holds the QuickTime container settings the UI edits: a storage path, the disk-buffering settings
 * from its base class, and an open/closed flag. The constructor reads them from an existing
 * container, adding any missing parameters to it, and CreateContainer writes the current values
 * into a new container with the mov extension.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel {
    using System;
    using System.Windows.Media;
    using Obratia.Soa.Vocabulary;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;
    using Obratia.Soa.Application.Pipeline.Model;

    public class QuickTimeContainerSettingsViewModel : BufferedContainerSettingsViewModel {
        #region Attributes

        string storagePath;
        bool open;

        #endregion

        #region Constructor / Factory

        public QuickTimeContainerSettingsViewModel(Container container)
            : base(container) {
            // Get parameters
            Parameter storageParameter = container[DocumentModel.StoragePath];
            if (storageParameter == null) {
                storageParameter = container.AddParameter(DocumentModel.StoragePath, typeof(String));
            }
            storagePath = storageParameter.ValueString;

            // Like the storage path, the buffering values are read into fields directly, so
            // construction raises no change notices.
            ParseDiskBufferingParameters(container);

            Parameter openParameter = container[DocumentModel.Open];
            if (openParameter == null) {
                openParameter = container.AddParameter(DocumentModel.Open, typeof(Boolean));
                // A missing Open parameter is added with the value true, so containers without one
                // load as open.
                openParameter.Value = true;
            }
            // Boolean.Parse throws a FormatException if the stored text is not a recognised true
            // or false value.
            open = Boolean.Parse(openParameter.ValueString);
        }

        #endregion

        #region Instance properties

        public string StoragePath {
            get { return storagePath; }
            set {
                storagePath = value;
                OnPropertyChanged(new PropertyChangedEventArgs("StoragePath"));
            }
        }

        /// <summary>
        /// Open and Closed are two views of the same field; each setter raises both notices so
        /// controls bound to either one stay in step.
        /// </summary>
        public bool Open {
            get { return open; }
            set {
                open = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Open"));
                OnPropertyChanged(new PropertyChangedEventArgs("Closed"));
            }
        }

        public bool Closed {
            get { return !open; }
            set {
                open = !value;
                OnPropertyChanged(new PropertyChangedEventArgs("Open"));
                OnPropertyChanged(new PropertyChangedEventArgs("Closed"));
            }
        }


        public override Container CreateContainer() {
            Container container = new Container {
                Identifier = DocumentModel.QuickTime,
                Extensions = "mov"
            };

            // Create paramters
            Parameter storage = container.AddParameter(DocumentModel.StoragePath, typeof(String));
            storage.Value = storagePath;

            // BufferPath is added only when disk buffering is on.
            CreateDiskBufferingParameters(container);

            Parameter opened = container.AddParameter(DocumentModel.Open, typeof(Boolean));
            opened.Value = open;

            return container;
        }

        public override string FriendlyName {
            get {
                return "QuickTime";
            }
        }

        public override ImageSource Icon {
            get {
                // Each read builds a new BitmapImage from a relative resource path.
                BitmapImage image = new BitmapImage(new Uri(@"..\Resources\WhiteQuickTimeIcon.png", UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        #endregion
    }
}
