/*
 * Writes a big-endian frame index stream in which BeginWrite must come first and puts
 * FrameIndexSignature once, then each WriteFrame appends one 8-byte unsigned value, so entry n
 * starts at byte 8 + 8n.
 */
using System;
using System.IO;

using Obratia.Soa.IO;

using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media.SV3
{
    public class VideoCacheFrameIndexWriter
    {
        BinaryWriter writer;

        public VideoCacheFrameIndexWriter(Stream videoCacheControlStream)
        {
            writer = new BinaryWriter(videoCacheControlStream, ByteOrder.BigEndian);
        }

        public void BeginWrite()
        {
            // write the signature at the start
            writer.Write(VideoFrame.FrameIndexSignature);
        }

        public void WriteFrame(UInt64 frameIndex)
        {
            writer.Write(frameIndex);
        }

        public void Close()
        {
            writer.Close();
        }
    }
}
