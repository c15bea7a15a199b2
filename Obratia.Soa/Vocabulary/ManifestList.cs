/*
 * A UniqueList of Manifest entries with two linear lookups; both return the first match in list
 * order and null when nothing matches.
 */
using System;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [CollectionDataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Manifest))]
    public class ManifestList : UniqueList<Manifest>
    {
        public ManifestList()
        {
        }

        public Summary GetSummary()
        {
            foreach (Manifest manifest in this)
            {
                Summary expected = manifest as Summary;

                if (expected != null)
                    return expected;
            }

            return null;
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of manifestType is not found, unlike
        /// GetSummary, whose as-cast also accepts subclasses of Summary.
        /// </summary>
        public Manifest Contains(Type manifestType)
        {
            foreach (Manifest manifest in this)
            {
                if (manifest.GetType() == manifestType)
                    return manifest;
            }

            return null;
        }
    }
}
