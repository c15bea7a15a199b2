/*
 * Holds the XDCAM container setting the UI edits, which is only a storage path, with no disk
 * buffering or open flag. The constructor reads the path from an existing container, adding a
 * StoragePath parameter to it when missing, and CreateContainer writes the current path into a new
 * container with the mxf extension.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel {
    using System;
    using System.Windows.Media;
    using Obratia.Soa.Vocabulary;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;
    using Obratia.Soa.Application.Pipeline.Model;

    public class XDCAMContainerSettingsViewModel : ContainerSettingsViewModel {
        #region Attributes

        string storagePath;

        #endregion

        #region Constructor / Factory

        public XDCAMContainerSettingsViewModel(Container container)
            : base(container) {
            // Get parameters
            Parameter storageParameter = container[DocumentModel.StoragePath];
            if (storageParameter == null) {
                storageParameter = container.AddParameter(DocumentModel.StoragePath, typeof(String));
            }
            // The field is set directly here, so construction raises no change notice.
            storagePath = storageParameter.ValueString;
        }

        #endregion

        #region Overrides

        public override Container CreateContainer() {
            Container container = new Container {
                Identifier = DocumentModel.XDCAM,
                Extensions = "mxf"
            };

            // Create paramters
            Parameter storage = container.AddParameter(DocumentModel.StoragePath, typeof(String));
            storage.Value = storagePath;

            return container;
        }

        #endregion

        #region Instance properties

        public string StoragePath {
            get { return storagePath; }
            set {
                storagePath = value;
                // The notice lets the view's text box, bound to StoragePath, show paths set from
                // code such as the folder dialog.
                OnPropertyChanged(new PropertyChangedEventArgs("StoragePath"));
            }
        }

        public override string FriendlyName {
            get {
                return "XDCAM MXF";
            }
        }

        public override ImageSource Icon {
            get {
                // A new BitmapImage is built on each read.
                BitmapImage image = new BitmapImage(new Uri(@"..\Resources\WhiteMXFIcon.png", UriKind.RelativeOrAbsolute));
                return image;
            }
        }

        #endregion
    }
}
