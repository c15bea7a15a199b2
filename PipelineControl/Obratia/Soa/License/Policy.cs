/*
 * Holds a licence policy shaped for XmlSerializer. Identifier, name and version are attributes,
 * Session, Processor and Machine are child elements, and each feature is a repeated Feature
 * element. Two policies compare equal by identifier, and a policy also equals a Guid matching its
 * identifier. Hash feeds every field and each feature into a HashAlgorithm through the base
 * class's Hash overloads.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Obratia.Soa.License
{
    public sealed class Policy : Security.Signable
    {
        private Session session;
        private Processor processor;
        private Machine machine;
        private List<Feature> features;

        public Policy()
        {
            features = new List<Feature>();
        }

        public Policy(Guid identifier, string name) : this()
        {
            this.identifier = identifier;
            this.name = name;
        }

        [XmlAttribute("identifier")]
        public Guid Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlIgnore]
        public Version Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Serialized in place of Version; a null version returns null, so XmlSerializer omits the
        /// attribute. The setter parses text like "1.0" and throws on null or malformed input.
        /// </summary>
        [XmlAttribute("version")]
        public string VersionString
        {
            get
            {
                if (version == null)
                {
                    return null;
                }
                return version.ToString();
            }

            set
            {
                version = new Version(value);
            }
        }

        public Session Session
        {
            get { return session; }
            set { session = value; }
        }

        public Processor Processor
        {
            get { return processor; }
            set { processor = value; }
        }

        public Machine Machine
        {
            get { return machine; }
            set { machine = value; }
        }

        [XmlElement("Feature")]
        public List<Feature> Features
        {
            get { return features; }
            set { features = value; }
        }

        /// <summary>
        /// Creates the feature, appends it to the list and returns it so the caller can fill it in
        /// further.
        /// </summary>
        public Feature AddFeature(Guid identifier, string name)
        {
            Feature feature = new Feature(identifier, name);
            features.Add(feature);
            
            return feature;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// A Guid argument is compared with this identifier; another Policy is compared by
        /// identifier alone. Anything else falls back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Guid)
            {
                Guid value = (Guid)obj;
                return identifier.Equals(value);
            }

            if (obj is Policy)
            {
                Policy other = obj as Policy;
                return identifier.Equals(other.identifier);
            }
            
            return base.Equals(obj);
        }

        private Guid identifier = Guid.Empty;
        private string name = string.Empty;
        /// <summary>
        /// Field initializers run before any constructor body, so even a parameterless Policy
        /// starts with version 1.0 and an empty name.
        /// </summary>
        private Version version = new Version(1, 0);

        /// <summary>
        /// Fields are hashed in a fixed order and features in list order, so reordering either step
        /// or the list changes the resulting digest.
        /// </summary>
        public override void Hash(HashAlgorithm algorithm)
        {
            Hash(algorithm, identifier);
            Hash(algorithm, name);
            Hash(algorithm, version);

            Hash(algorithm, session);
            Hash(algorithm, processor);
            Hash(algorithm, machine);

            foreach (Feature feature in features)
            {
            	Hash(algorithm, feature);
            }
        }
    }
}
