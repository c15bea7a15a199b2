/*
 * Decodes one multicast DNS packet as soon as it is constructed. Parse reads the header counts,
 * skips the questions and authority records, and hands each answer and additional record to
 * ProcessRawPacket. ProcessRawPacket stores PTR, SRV, TXT and A data in four dictionaries keyed by
 * the record's owner name, which the public getters then read. GetName expands labels and
 * compression pointers. InRange guards every read, and parsing stops at the first record that
 * would read past the usable bytes, keeping whatever was stored before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Obratia.Soa.Net
{
    public class MulticastDNSPacket
    {
        /// <summary>
        /// Only the first rawPacketValidBytes bytes are read, further capped by the array's length
        /// in InRange.
        /// </summary>
        private byte[] rawPacket;
        private Int32 rawPacketValidBytes;

        /// <summary>
        /// The values are DNS type codes; records of any other type are stepped over without being
        /// stored.
        /// </summary>
        private enum DnsRecordTypes
        {
            PTR = 12,
            SRV = 33,
            TXT = 16,
            A = 1,
        }

        /// <summary>
        /// In each dictionary the first record seen for a name is kept and later ones for the same
        /// name are ignored.
        /// </summary>
        private Dictionary<string, PTRRecord> ptrDictionary = new Dictionary<string, PTRRecord>();
        private Dictionary<string, SRVRecord> srvDictionary = new Dictionary<string, SRVRecord>();
        private Dictionary<string, byte[]> txtNameDictionary = new Dictionary<string, byte[]>();
        private Dictionary<string, IPAddress> ipAddressDictionary = new Dictionary<string, IPAddress>();

        public MulticastDNSPacket(byte[] rawPacket, Int32 validbytes)
        {
            this.rawPacket = rawPacket;
            this.rawPacketValidBytes = validbytes;

            this.Parse();
        }

        /// <summary>
        /// PTRRecord is a struct, so a missing key leaves a default value and this returns null
        /// rather than throwing.
        /// </summary>
        public string GetDomainName(string key)
        {
            PTRRecord ptrRecord;
            ptrDictionary.TryGetValue(key, out ptrRecord);

            return ptrRecord.Name;
        }

        /// <summary>
        /// Returns 0 for a name with no PTR record.
        /// </summary>
        public int GetTTL(string key)
        {
            PTRRecord ptrRecord;
            ptrDictionary.TryGetValue(key, out ptrRecord);

            return ptrRecord.ttl;
        }

        /// <summary>
        /// Returns null for a name with no SRV record.
        /// </summary>
        public string GetHostName(string key)
        {
            SRVRecord srvRecord;
            srvDictionary.TryGetValue(key, out srvRecord);

            return srvRecord.hostName;
        }

        /// <summary>
        /// Returns 0 for a name with no SRV record.
        /// </summary>
        public int GetHostPort(string key)
        {
            SRVRecord srvRecord;
            srvDictionary.TryGetValue(key, out srvRecord);

            return srvRecord.port;
        }

        /// <summary>
        /// Builds a new list of the names that had a TXT record on each call.
        /// </summary>
        public List<string> ServicesWithTextRecordUpdates
        {
            get
            {
                return txtNameDictionary.Keys.ToList();
            }
        }

        /// <summary>
        /// Returns the raw, undecoded TXT data, or null when the name had none.
        /// </summary>
        public byte[] GetTextRecord(string key)
        {
            byte[] record;

            txtNameDictionary.TryGetValue(key, out record);

            return record;
        }

        /// <summary>
        /// Returns null when no A record was stored for the name.
        /// </summary>
        public IPAddress GetIpAddress(string key)
        {
            IPAddress ipAddress;

            ipAddressDictionary.TryGetValue(key, out ipAddress);

            return ipAddress;
        }

        #region Packet Parser

        /// <summary>
        /// Because stored names are never overwritten, running this again adds nothing for names it
        /// already holds.
        /// </summary>
        public void Parse()
        {
            if (rawPacketValidBytes > 0)
            {
                if (!InRange(0, 12))
                {
                    return;
                }

                // The four counts follow the 2-byte ID and the 2-byte flags in the 12-byte header.
                int packetIndex = 4;

                // Each count is big-endian, so the bytes 0x01 0x02 give 258.
                int numQuestions = ((rawPacket[packetIndex++] << 8) + rawPacket[packetIndex++]);
                int numAnswers = ((rawPacket[packetIndex++] << 8) + rawPacket[packetIndex++]);
                int numAuthorities = ((rawPacket[packetIndex++] << 8) + rawPacket[packetIndex++]);
                int numAdditionals = ((rawPacket[packetIndex++] << 8) + rawPacket[packetIndex++]);

                //skip the question records
                string name = "";
                for (int i = 0; i < numQuestions; i++)
                {
                    packetIndex = GetName(packetIndex, ref name, 0);
                    if (packetIndex < 0)
                    {
                        return;
                    }
                    // These steps skip QTYPE and QCLASS without a bounds check; the next GetName
                    // or InRange call catches any overrun.
                    packetIndex += sizeof(short);
                    packetIndex += sizeof(short);
                }
                //now do the answers
                for (int i = 0; i < numAnswers; i++)
                {
                    ProcessRawPacket(ref packetIndex);
                    if (packetIndex < 0)
                    {
                        return;
                    }
                }

                for (int i = 0; i < numAuthorities; i++)
                {
                    //decode name
                    packetIndex = GetName(packetIndex, ref name, 0);

                    // Each record's name is followed by 10 fixed bytes (type 2, class 2, TTL 4,
                    // data length 2), so the length sits at +8.
                    if (packetIndex < 0 || !InRange(packetIndex, 10))
                    {
                        return;
                    }

                    //read the length of data for this record
                    ushort recordLength = (UInt16)((rawPacket[packetIndex + 8] << 8) + rawPacket[packetIndex + 9]);

                    packetIndex = packetIndex + 10 + recordLength;
                }

                for (int i = 0; i < numAdditionals; i++)
                {
                    ProcessRawPacket(ref packetIndex);
                    if (packetIndex < 0)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one resource record at offset and moves offset past its data, or sets it to -1 so
        /// that Parse stops.
        /// </summary>
        private void ProcessRawPacket(ref int offset)
        {
            string name = "";

            offset = GetName(offset, ref name, 0);

            if (offset < 0 || !InRange(offset, 10))
            {
                offset = -1;
                return;
            }

            // The class bytes at +2 and +3 are never read.
            short type = (Int16)((rawPacket[offset] << 8) + rawPacket[offset + 1]);
            // The TTL bytes 0x00 0x00 0x11 0x94 give 4500; a first byte of 0x80 or more makes the
            // int negative.
            int ttl = (rawPacket[offset + 4] << 24) + (rawPacket[offset + 5] << 16) + (rawPacket[offset + 6] << 8) + rawPacket[offset + 7];
            ushort recordLength = (UInt16)((rawPacket[offset + 8] << 8) + rawPacket[offset + 9]);

            // 2*4+2 is 10, the size of the fixed fields, so offset now points at the record data.
            offset = offset + 2 * sizeof(int) + sizeof(short);

            // The whole data block must lie inside the usable bytes before any case reads it.
            if (!InRange(offset, recordLength))
            {
                offset = -1;
                return;
            }

            byte[] data;

            try
            {
                switch (type)
                {
                    case ((short)DnsRecordTypes.SRV):
                        // SRV data holds priority, weight and port (2 bytes each) before the
                        // target name, so fewer than 6 bytes has no port.
                        if (recordLength < 6)
                        {
                            break;
                        }

                        //ignore priority and weight
                        UInt16 port = (UInt16)((rawPacket[offset + 4] << 8) + rawPacket[offset + 5]);

                        string hostName = "";
                        // The returned offset is not needed, because the record is stepped over by
                        // recordLength.
                        GetName(offset + 6, ref hostName, 0);

                        if (!srvDictionary.ContainsKey(name))
                        {
                            srvDictionary.Add(name, new SRVRecord { hostName = hostName, port = (int)port });
                        }
                        break;

                    case ((short)(DnsRecordTypes.A)):
                        // IPAddress accepts only 4 or 16 bytes; any other length throws, and the
                        // catch below swallows it.
                        data = new byte[recordLength];
                        Array.Copy(rawPacket, (offset), data, 0, data.Length);

                        if (!ipAddressDictionary.ContainsKey(name))
                        {
                            ipAddressDictionary.Add(name, new IPAddress(data));
                        }
                        break;

                    case ((short)DnsRecordTypes.TXT):
                        data = new byte[recordLength];
                        Array.Copy(rawPacket, offset, data, 0, data.Length);

                        if (!txtNameDictionary.ContainsKey(name))
                        {
                            txtNameDictionary.Add(name, data);
                        }
                        break;

                    case ((short)DnsRecordTypes.PTR):
                        string ptrName = "";
                        // The stored TTL is the one read from this PTR record's header.
                        GetName(offset, ref ptrName, 0);

                        if (!ptrDictionary.ContainsKey(name))
                        {
                            ptrDictionary.Add(name, new PTRRecord { Name = ptrName, ttl = ttl });
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
                //we catch eny exception while decoding the total packet as we cannot afford to loose other valid packets
            }

            // This step still runs after a swallowed exception, so the following records stay
            // reachable.
            offset = offset + recordLength;
        }

        /// <summary>
        /// Appends the dotted name at offset to name and returns the offset just past it in place,
        /// or -1 if a read would leave the packet. For example, 05 'l' 'o' 'c' 'a' 'l' 00 appends
        /// "local" and returns offset+7. Once recursionCount exceeds 8, nothing is appended and the
        /// offset is returned unchanged.
        /// </summary>
        private Int32 GetName(int offset, ref string name, int recursionCount)
        {
            if (recursionCount > 8)
            {
                return offset;
            }

            if (!InRange(offset, 1))
            {
                return -1;
            }

            Int32 byteCount = rawPacket[offset];

            while (byteCount > 0)
            {
                // The top two bits set mark a compression pointer; the low six bits and the second
                // byte form the 14-bit target offset.
                if ((byteCount & 0xC0) == 0xC0)
                {
                    //compressed name, follow the pointer
                    if (!InRange(offset + 1, 1))
                    {
                        return -1;
                    }
                    // Only the text the target appends is used, not the offset it returns. For
                    // example, C0 0C follows a pointer to offset 12.
                    GetName(((byteCount & 0x3F) << 8) + rawPacket[offset + 1], ref name, recursionCount + 1);
                    // A pointer ends the name, and together with the final +1 it consumes 2 bytes.
                    offset = offset + 1;
                    break;
                }
                else
                {
                    //Encoding.ASCII.GetString uses the default substitution fallback encoding for invalid 
                    //byte sequences. This one will return '?' as opposed to Encoding.ASCII or Encoding.UTF8
                    //http://msdn.microsoft.com/en-us/library/system.text.encoding.asciiencoding.getstring.aspx

                    if (!InRange(offset + 1, byteCount + 1))
                    {
                        return -1;
                    }

                    name += Encoding.ASCII.GetString(rawPacket, offset + 1, byteCount);
                    offset = offset + byteCount + 1;
                    // The check above covered this following length byte as well, so the read
                    // stays within the usable bytes.
                    byteCount = (int)rawPacket[offset];
                    if (byteCount > 0)
                    {
                        // Dots go only between labels, so the name has no trailing dot.
                        name += ".";
                    }
                }
            }

            //skip the null char
            return offset + 1;
        }

        /// <summary>
        /// With a usable length of 20, offset 10 and count 10 pass but count 11 fails; the -1
        /// sentinel always fails.
        /// </summary>
        private bool InRange(int offset, int count)
        {
            int length = Math.Min(rawPacketValidBytes, rawPacket.Length);
            return offset >= 0 && count >= 0 && offset <= length - count;
        }

        private struct SRVRecord
        {
            public string hostName;
            public Int32 port;
        }

        private struct PTRRecord
        {
            public string Name;
            public Int32 ttl;
        }
        #endregion
    }
}
