/*
 * Writes a big-endian packet index stream in which BeginWrite puts PacketIndexSignature first,
 * then each Write appends one 16-byte VpiEntry, so entry n starts at byte 8 + 16n.
 */
using System.IO;

using Obratia.Soa.IO;

using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.SV3
{
    public class VideoCachePacketIndexWriter
    {
        BinaryWriter writer;

        public VideoCachePacketIndexWriter(Stream videoCacheControlStream)
        {
            writer = new BinaryWriter(videoCacheControlStream, ByteOrder.BigEndian);
        }

        public void BeginWrite()
        {
            // write the signature at the start
            writer.Write(AudioFrame.PacketIndexSignature);
        }

        public void Write(VpiEntry vpiEntry)
        {
            vpiEntry.Write(writer);
        }

        public void Close()
        {
            writer.Close();
        }
    }
}
