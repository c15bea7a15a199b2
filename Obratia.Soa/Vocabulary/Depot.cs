/*
 * A storage kind whose location must be a file URI and which names new subfolders by a chosen
 * scheme. GenerateUniqueFolderName returns a fresh GUID, a timestamp, or a token followed by a
 * timestamp. The timestamp comes from GenerateCurrentDateString, which reads the local clock.
 */
using System;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [XmlRoot( "Depot", Namespace = "urn:obratia.net:soa:core" )]
    [StorageKind( "199B5298-AE2D-40f5-8DA0-0BD0B0D546D5" )]
    public class Depot : Storage
    {
        private UniqueFolderScheme uniquescheme;
        
        public Depot() 
        {
        }
        
        [XmlAttribute( "uniquescheme", Namespace = "urn:obratia.net:soa:core" )]        
        public UniqueFolderScheme UniqueScheme
        {
            get { return uniquescheme; }
            set 
            { 
                // Assigning the current scheme again raises no change notification.
                if( uniquescheme == value ) return;
                uniquescheme = value;
                OnPropertyChanged("UniqueScheme");
            }
        }

        public override UriField Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                // Non-file URIs are rejected with ArgumentException before the base class stores
                // anything.
                if (!value.Value.IsFile)
                {
                    throw new ArgumentException("The location of a depot must be a file URI.");
                }
                base.Location = value;          
            }
        }

        /// <summary>
        /// Builds year-month-day_hour-minute-second-ffff from DateTime.Now, where ffff is the first
        /// four digits of the fractional second and the hour uses the hh pattern.
        /// </summary>
        private string GenerateCurrentDateString()
        {
            DateTime dt = DateTime.Now;
            StringBuilder sb = new StringBuilder();
            sb.Append( string.Format( "{0:yyyy}", dt ) );
            sb.Append( "-" );
            sb.Append( string.Format( "{0:MM}", dt ) );
            sb.Append( "-" );
            sb.Append( string.Format("{0:dd}", dt ) );
            sb.Append( "_" );
            sb.Append( string.Format( "{0:hh}", dt ) );
            sb.Append( "-" );
            sb.Append( string.Format( "{0:mm}", dt ) );
            sb.Append( "-" );
            sb.Append( string.Format( "{0:ss}", dt ) );
            sb.Append( "-" );
            sb.Append( string.Format( "{0:ffff}", dt ) );
            return sb.ToString();
        }

        /// <summary>
        /// The Guid scheme returns a new GUID string, and the Date scheme, or TokenDate without a
        /// token, returns the timestamp alone. Every other case returns the token, an underscore
        /// and the timestamp. An empty but non-null token gives a name that begins with the
        /// underscore.
        /// </summary>
        public string GenerateUniqueFolderName( string token )
        {
            if( uniquescheme == UniqueFolderScheme.Guid )
            {
                return System.Guid.NewGuid().ToString();
            }
            else if( uniquescheme == UniqueFolderScheme.Date ||
                     ( uniquescheme == UniqueFolderScheme.TokenDate && token == null ) )
            {  
                return GenerateCurrentDateString();
            }

            StringBuilder sb = new StringBuilder();
            sb.Append( token );
            sb.Append( "_" );
            sb.Append( GenerateCurrentDateString() );
            return sb.ToString();
        }
    }
}
