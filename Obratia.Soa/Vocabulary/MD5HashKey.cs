/*
 * A Manifest entry holding one string field, Key, written under the XML root Md5Hash with a Key
 * child element; ManifestList.Contains can find it by its exact type.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Field<string>))]
    [XmlRoot("Md5Hash", Namespace = NamespaceUris.Core)]
    public class MD5HashKey : Manifest
    {
        private Field<string> key;

        public MD5HashKey()
        {
            
        }

        [DataMember]
        [XmlElement("Key", Namespace = NamespaceUris.Core)]
        public Field<string> Key
        {
            get { return key; }
            set { key = value; }
        }
    }

}
