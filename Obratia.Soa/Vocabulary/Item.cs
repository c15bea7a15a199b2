using System;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// The Item object encapsulates data beyond Files.  
    /// Dervied classes specialize Item.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Track))]
    [XmlInclude(typeof(Label))]
    [XmlInclude(typeof(Media))]
    [XmlInclude(typeof(Store))]
    [KnownType(typeof(Store))]
    [KnownType(typeof(Track))]
    [KnownType(typeof(Label))]
    [KnownType(typeof(Media))]
    [KnownType(typeof(File))]
    [KnownType(typeof(UriField))]
    [KnownType(typeof(UniqueList<Obratia.Soa.Vocabulary.File>))]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Item : Component
    {
        /// <summary>
        /// Indicates a unique given location, not necessarily
        /// related to Files.  
        /// </summary>
        private UriField location;

        /// <summary>
        /// List of Files. 
        /// </summary>
        private UniqueList<File> files;

        /// <summary>
        /// Indicates whether the order of items is important. 
        /// </summary>
        private bool? fileOrderImportant = null;

        /// <summary>
        /// File order accessor.
        /// </summary>
        [XmlIgnore]
        public bool? FileOrderImportant
        {
            get { 
                return fileOrderImportant; 
            }          
            set
            {
                // Nullable comparison treats two nulls as equal, so unset-to-unset raises nothing.
                if(fileOrderImportant == value)
                {
                    return;
                }
                fileOrderImportant = value;
                OnPropertyChanged("FileOrderImportant");
            }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public Item()
        {
            // Assigning through the property attaches the collection-changed handler, so Files is
            // never null after construction.
            Files = new UniqueList<File>();
        }

        /// <summary>
        /// Returns the Location
        /// </summary>
        [XmlElement("Location", Namespace = Constants.Schema.Namespace)]
        [DataMember]
        public UriField Location
        {
            get
            {
                return location;
            }
            set
            {
                if (location == value)
                {
                    return;
                }
                location = value;
                OnPropertyChanged("Location");
            }
        }        

        /// <summary>
        /// File order accessor.
        /// </summary>
        [XmlAttribute("orderrelevant", Namespace = Constants.Schema.Namespace)]
        public string OrderRelevant
        {
            get
            {
                // Returning null leaves the orderrelevant attribute out of the XML when the order
                // is unspecified.
                if(false == fileOrderImportant.HasValue)
                {
                    return null;
                }
                return XmlConvert.ToString(fileOrderImportant.Value);
            }
            set 
            { 
                // XmlConvert.ToBoolean accepts "true", "false", "1" and "0". Any other text, or
                // null, throws, and the value falls back to null, meaning unspecified.
                try 
                {
                    fileOrderImportant = XmlConvert.ToBoolean(value);
                }
                catch(Exception) 
                {
                    fileOrderImportant = null;
                }
            }
        }

        /// <summary>
        /// Returns the File list
        /// </summary>
        [XmlElement("File", Namespace = Constants.Schema.Namespace)]
        [DataMember]
        public UniqueList<File> Files
        {
            get
            {
                return files;
            }
            set
            {
                if (files == value)
                {
                    return;
                }
                files = value;

                OnPropertyChanged("Files");

                if (files == null)
                {
                    return;
                }
                // File edits surface as a change of Files. Individual files are not hooked here.
                files.CollectionChanged += FilesCollectionChanged;
            }
        }

        /// <summary>
        /// Implemented by Derived classes to clone Item specific members.
        /// </summary>
        /// <param name="reference"></param>
        public virtual void CloneChildren(Item reference)
        {
        }

        /// <summary>
        /// Notifies of updated Files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Files");
        }
    }
}
