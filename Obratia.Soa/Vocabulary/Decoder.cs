using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Contains information about the ways to handle a file with respect to decoding
    /// </summary>
    [Serializable]
    [ComponentKind("A97773A1-9B70-474c-8A49-98FCEE4C1F20")]
    [XmlRoot("Decoder", Namespace = Constants.Schema.Namespace)]
    public class Decoder : Component
    {
        /// <summary>
        /// The default configuration of the decoder.
        /// </summary>
        private Container container;

        /// <summary>
        /// The status of the decoder.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// The accepted extensions.
        /// </summary>
        private String extensions;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Decoder()
        {                      
        }

        /// <summary>
        /// Returns the Container.
        /// </summary>
        public Container Container 
        {
            get
            {
                return container;
            }
            set
            {
                if (container == value)
                {
                    return;
                }

                container = value;
                OnPropertyChanged( "Container" );
            }
        }
       
        /// <summary>
        /// Returns if enabled.
        /// </summary>
        [XmlAttribute("enabled", Namespace = Constants.Schema.Namespace)]
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// The string containing extensions.
        /// </summary>
        [XmlAttribute("extensions", Namespace = Constants.Schema.Namespace)]
        public String Extensions
        {
            get
            {
                return extensions;
            }
            set
            {
                // Two null strings compare as equal, so clearing an already null value raises no
                // notification. A null and a non-null string differ, so either direction is
                // reported.
                if (String.Compare(extensions,value) == 0)
                {
                    return;
                }
                extensions = value;
                OnPropertyChanged("Extensions");
            }
        }

        /// <summary>
        /// Returns the lists of extensions.
        /// </summary>
        public string[] GetExtensions()
        {
            // A null extension string gives null, not an empty array, so callers must check for
            // null before iterating.
            if (extensions == null)
            {
                return null;
            }

            // Both '|' and ',' separate entries, so "avi|mov,mp4" gives { "avi", "mov", "mp4" }.
            // Empty entries are kept: "avi||mov" yields three items, one of them empty, and no
            // whitespace is trimmed.
            return extensions.Split(new[] { '|', ',' });

        }
    }
}
