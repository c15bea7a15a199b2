/*
 * Writes the big-endian SV3 frame stream: BeginWrite emits Frame.Signature once, then each
 * WriteFrame appends a block of tag, length and payload, which Frame.SizeOf counts as 8 bytes plus
 * the payload.
 */
using System.IO;

using Obratia.Soa.IO;

using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.SV3
{
    public class VideoCacheWriter
    {
        BinaryWriter writer;

        public VideoCacheWriter(Stream videoCacheControlStream)
        {
            writer = new BinaryWriter(videoCacheControlStream, ByteOrder.BigEndian);
        }

        public void BeginWrite()
        {
            // write the signature at the start
            writer.Write(Frame.Signature);
        }

        public void WriteFrame(Frame frame)
        {
            frame.Write(writer);
        }

        public void Close()
        {
            writer.Close();
        }
    }
}
