using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Dialog object describing email as a delivery protocol.
    /// </summary>
    [Serializable]
    [ComponentKind("{4BD0EB4F-46AD-4f39-9F2C-18F772EBBA61}")]
    [XmlRoot("Email", Namespace = Constants.Schema.Namespace)]
    public class Email : Dialog
    {
        /// <summary>
        /// Selected items.
        /// </summary>
        private ObservableCollection<SelectableItem> selectedItemList;

        /// <summary>
        /// Indicates whether to apply the style sheet.
        /// </summary>
        private bool applyStyleSheet;

        /// <summary>
        /// Reference to the style sheet.
        /// </summary>
        private Transformation styleSheet;

        /// <summary>
        /// Reference to the media file to attach.
        /// </summary>
        private Media versionToAttach;

        /// <summary>
        /// Indicates whether to attach the media version.
        /// </summary>
        private bool attachMediaVersion;

        /// <summary>
        /// Indicates whether to attach metadata.
        /// </summary>
        private bool attachMetadata;

        /// <summary>
        /// Indicates whether to attach attachments.
        /// </summary>
        private bool attachAttachments;

        /// <summary>
        /// Transformation property changed handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void transformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Edits inside the style sheet are reported as a change of the Transformation property
            // itself.
            OnPropertyChanged("Transformation");
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Email()
        {
            // Assigning through the property attaches the collection handler, so MetadataItems is
            // non-null after construction.
            MetadataItems = new ObservableCollection<SelectableItem>();
        }

        /// <summary>
        /// Returns if the Style sheet is to be applied or not.
        /// </summary>
        [XmlAttribute("applytransformation", Namespace = Constants.Schema.Namespace)]
        public bool ApplyTransformation
        {
            get
            {
                return applyStyleSheet;
            }
            set
            {
                if (applyStyleSheet == value)
                {
                    return;
                }

                applyStyleSheet = value;
                OnPropertyChanged("ApplyTransformation");
            }
        }

        /// <summary>
        /// Returns the Transformation.
        /// </summary>
        [XmlElement("StyleSheet", typeof(Transformation), Namespace = Constants.Schema.Namespace)]
        public Transformation Transformation
        {
            get
            {
                return styleSheet;
            }
            set
            {
                // An unchanged reference raises no notification and adds no second handler.
                if (styleSheet == value)
                {
                    return;
                }

                styleSheet = value;
                OnPropertyChanged("Transformation");

                if (styleSheet == null)
                {
                    return;
                }

                // The handler is attached only to a non-null style sheet. Its edits then bubble up
                // as Transformation changes.
                styleSheet.PropertyChanged += transformation_PropertyChanged;
            }
        }

        /// <summary>
        /// Indicates whether to attach media version.
        /// </summary>
        [XmlAttribute("attachmediaversion", Namespace = Constants.Schema.Namespace)]        
        public bool AttachMediaVersion
        {
            get
            {
                return attachMediaVersion;
            }
            set
            {
                if (attachMediaVersion == value)
                {
                    return;
                }
                attachMediaVersion = value;
                OnPropertyChanged("AttachMediaVersion");
            }
        }

        /// <summary>
        /// Indicates whether to attach metadata.
        /// </summary>
        [XmlAttribute("attachmetadata", Namespace = Constants.Schema.Namespace)]
        public bool AttachMetadata
        {
            get
            {
                return attachMetadata;
            }
            set
            {
                if (attachMetadata == value)
                {
                    return;
                }
                attachMetadata = value;
                OnPropertyChanged("AttachMetadata");
            }
        }

        /// <summary>
        /// Indicates if attachments are attached
        /// </summary>
        [XmlAttribute("attachattachments", Namespace = Constants.Schema.Namespace)]
        public bool AttachAttachments
        {
            get
            {
                return attachAttachments;
            }
            set
            {
                if (attachAttachments == value)
                {
                    return;
                }
                attachAttachments = value;
                OnPropertyChanged("AttachAttachments");
            }
        }


        /// <summary>
        /// Returns the Version to Attach.
        /// </summary>        
        [XmlElement("Media", Namespace = Constants.Schema.Namespace)]       
        public Media Media
        {
            get
            {
                return versionToAttach;
            }
            set
            {
                // Reassigning the same media is ignored, so the handler is not attached twice.
                if (versionToAttach == value)
                {
                    return;
                }
                versionToAttach = value;
                OnPropertyChanged("Media");

                if (versionToAttach == null)
                {
                    return;
                }

                // Changes inside the attached media are reported as a change of Media.
                versionToAttach.PropertyChanged += media_PropertyChanged;
            }

        }

        /// <summary>
        /// Media property changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void media_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Media");
        }

        /// <summary>
        /// Returns the List of Items.
        /// </summary>        
        [XmlElement("Items", Namespace = Constants.Schema.Namespace)]         
        public ObservableCollection<SelectableItem> MetadataItems
        {
            get
            {
                return selectedItemList;
            }
            set
            {
                if (selectedItemList == value)
                {
                    return;
                }

                selectedItemList = value;

                OnPropertyChanged("MetadataItems");

                if (selectedItemList == null)
                {
                    return;
                }

                // Only items added after this assignment are hooked for property changes. Items
                // already in the given collection are not.
                selectedItemList.CollectionChanged += selectedItemsCollectionChanged;
            }
        }

        /// <summary>
        /// Selected items collection changedevent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // List edits surface as a change of MetadataItems, matching the property name
            // listeners observe.
            OnPropertyChanged("MetadataItems");
            if (e.NewItems != null)
            {
                foreach (SelectableItem n in e.NewItems)
                {
                    // This cast assumes every new entry is a SelectableItem. Any other type
                    // throws.
                    n.PropertyChanged += SelectedItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Selected items property changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("MetadataItems");
        }
    }
}
