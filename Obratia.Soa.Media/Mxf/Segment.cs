/*
 * Holds an ordered list of KLV packets, such as a partition's header metadata or index table. It
 * offers lookup by key, search of metadata sets by instance UID, a total byte length, and writing
 * of the packets in list order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mxf
{
    public class Segment : List<KLV>
    {
        public Segment() { }

        public KLV this[UL index]
        {
            get
            {
                // Each KLV is compared directly with the UL, and the first match in list order
                // wins; null means no match.
                foreach (KLV klv in this)
                    if (klv.Equals(index))
                        return klv;
                return null;
            }
        }

        public T GetMetadataSetFromInstanceUID<T>(UUID instanceUID) where T : MetadataSet
        {
            return this.OfType<T>().Where(k => k.GetInstanceUID() == instanceUID).FirstOrDefault();
        }

        public IEnumerable<T> GetMetadataSetsFromInstanceUIDs<T>(UUIDBatchItem instanceUIDs) where T : MetadataSet
        {
            // Filtering is lazy and keeps the segment's order, not the UID batch's order.
            return this.OfType<T>().Where(k => (instanceUIDs.Value as List<UUID>).Contains(k.GetInstanceUID()));
        }

        public long Length
        {
            get
            {
                long length = 0;
                foreach (KLV klv in this)
                {
                    // Each packet counts 20 bytes for its key and length field on top of its value
                    // length.
                    length += 20;
                    length += klv.Length;
                }
                return length;
            }
        }

        public void Write(System.IO.Stream stream)
        {
            foreach (KLV klv in this)
                klv.Write(stream);
        }
    }
}
