/*
 * Writes the big-endian SV3 control stream: the header at offset 0, followed by timecode
 * discontinuity records that each raise the header's NumTimecodes.
 */
using System.IO;

using Obratia.Soa.IO;

using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.SV3
{
    public class VideoCacheControlWriter
    {
        BinaryWriter writer;
        VidCacheControlHeader header;

        public VideoCacheControlWriter(Stream videoCacheControlStream)
        {
            writer = new BinaryWriter(videoCacheControlStream, ByteOrder.BigEndian);
            header = new VidCacheControlHeader();
        }

        public VidCacheControlHeader Header
        {
            get { return header; }
        }

        /// <summary>
        /// Seeks to 0 on every call, so one call before the records reserves the fixed-size header,
        /// and a second call after them rewrites the final count in place.
        /// </summary>
        public void WriteHeader()
        {
            // seek to the beginning and write the header
            writer.Seek(0, SeekOrigin.Begin);
            header.Write(writer);
        }

        /// <summary>
        /// The new count exists only in memory until WriteHeader runs again.
        /// </summary>
        public void WriteTimecodeDiscontinuity(TimecodeDiscontinuity timecodeDiscontinuity)
        {
            timecodeDiscontinuity.Write(writer);
            header.NumTimecodes += 1;
        }

        public void Close()
        {
            writer.Close();
        }
    }
}
