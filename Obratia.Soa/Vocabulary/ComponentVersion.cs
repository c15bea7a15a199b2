/*
 * An element that carries one version string, serialized as a namespaced version XML attribute and
 * neither parsed nor checked.
 */
using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    public class ComponentVersion : Element
    {
        private string version;

        public ComponentVersion()
        {
        }

        [XmlAttribute( "version", Namespace = "urn:obratia.net:soa:core" )]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
    }
}
