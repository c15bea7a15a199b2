/*
 * Parses the JPEG header at the front of each RTP packet, then passes the stream on to the base
 * RtpPayload reader. Read fills the private fields in big-endian wire order, and the properties
 * expose them afterwards. The restart and quantization flags are computed from the mode and
 * quantizer bytes, so they mean something only after Read.
 */
using System.IO;
using Obratia.Soa.IO;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  public class JpegPayload : RtpPayload
  {
    private uint offset;
    private byte mode;
    private byte quantizer;
    private byte width;
    private byte height;

    private ushort interval;
    private ushort count;

    private byte mbz;
    private byte precision;
    private byte[] quantization;

    public JpegPayload()
    {
    }

    /// <summary>
    /// True for mode values 64 through 127, and in that case Read takes a four-byte restart header
    /// after the main header.
    /// </summary>
    public bool IsRestartHeaderPresent
    {
      get
      {
        if ((this.mode >= 64) && (this.mode <= 127))
          return true;

        return false;
      }
    }

    /// <summary>
    /// True for quantizer values of 128 and above, and in that case Read takes the table header,
    /// but only at offset zero.
    /// </summary>
    private bool IsQuantizationHeaderPresent
    {
      get
      {
        if (this.quantizer >= 128)
          return true;

        return false;
      }
    }

    public int Offset
    {
      get
      {
        // The first word holds a high byte above a 24-bit fragment offset, and the mask keeps only
        // the low 24 bits, e.g. 0x01000400 gives 1024.
        return (int) offset & 0x00ffffff;
      }
    }

    public byte Mode
    {
      get
      {
        return mode;
      }
    }

    public byte Quantizer
    {
      get
      {
        return quantizer;
      }
    }

    public ushort RestartInterval
    {
      get
      {
        return interval;
      }
    }

    /// <summary>
    /// In-band quantization tables, present when the quantizer is 128 or more.
    /// </summary>
    public byte[] Quantization
    {
      get
      {
        return quantization;
      }
    }

    public byte Width
    {
      get
      {
        return width;
      }
    }

    public byte Height
    {
      get
      {
        return height;
      }
    }

    public override void Read(RtpPacket packet, MemoryStream stream)
    {
      Obratia.Soa.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(stream, ByteOrder.BigEndian);

      offset = reader.ReadUInt32();
      mode = reader.ReadByte();
      quantizer = reader.ReadByte();
      width = reader.ReadByte();
      height = reader.ReadByte();

      // Optional headers must be read in this order, restart first, then quantization, or later
      // fields shift.
      // The quantization tables travel only in the first packet of a frame (RFC 2435 3.1.8).
      if (this.IsRestartHeaderPresent)
      {
        interval = reader.ReadUInt16();
        count = reader.ReadUInt16();
      }

      if (this.IsQuantizationHeaderPresent && this.Offset == 0)
      {
        mbz = reader.ReadByte();
        precision = reader.ReadByte();

        // This local count hides the field count, so the restart header's count is left unchanged.
        // The table length is read as 16 bits.
        int count = reader.ReadUInt16();
        quantization = reader.ReadBytes(count);
      }

      // At this point the stream sits just past every JPEG header, at the start of the image data.
      base.Read(packet, stream);
    }
  }
}
