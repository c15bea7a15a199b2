/*
 * A component that holds a definition string and an XSL string, each stored as a namespaced XML
 * attribute.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;


namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [XmlRoot( "Transformation", Namespace = "urn:obratia.net:soa:core" )]
    public class Transformation : Component
    {
        private string definition;
        private string xsl;

        public Transformation()
        {
        }      

        [XmlAttribute( "Definition", Namespace = "urn:obratia.net:soa:core" )]
        public string Definition
        {
            get { return definition; }
            set {
                // The comparison ignores case, so a change only in letter case is neither stored
                // nor notified; for example, "abc" set to "ABC" stays "abc". Null to null is
                // skipped too, while null to an empty string is stored.
                if( string.Compare( definition, value, true ) == 0 ) return;
                definition = value;
                OnPropertyChanged( "Definition" );
            }
        }

        [XmlAttribute( "Xsl", Namespace = "urn:obratia.net:soa:core" )]
        public string Xsl
        {
            get { return xsl; }
            set {
                // Uses the same case-insensitive rule as Definition, so a new Xsl that differs
                // only in case is dropped.
                if( string.Compare( xsl, value, true ) == 0 ) return;
                xsl = value;
                OnPropertyChanged( "Xsl" );
            }
        }
    }
}
