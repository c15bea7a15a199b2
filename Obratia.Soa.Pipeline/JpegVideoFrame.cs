/*
 * Rebuilds a complete JPEG picture from the RTP packets of one Motion JPEG frame. Assemble reads
 * the type, quality and size from the first packet's payload, has WriteHeaders build the header
 * segments in a MemoryStream, then copies each packet's scan data at its fragment offset after
 * those headers and ends the picture with an end of image marker. WriteHeaders uses MakeTable for
 * quantization tables, Concat to join segment data and Marker to write each segment. The profile's
 * Style decides whether Huffman tables are written.
 */
using System;
using System.IO;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Motion JPEG frame sent as RFC 2435 payloads: the JPEG headers that the payload leaves out
  /// (quantization tables, frame, Huffman tables and scan headers) are made again in front of the
  /// scan data, as RFC 2435 appendix A and B do.
  /// </summary>
  [CLSCompliant(false)]
  public class JpegVideoFrame : RtpVideoFrame
  {
    /// <summary>
    /// Read from profile.Style in WriteHeaders; SuppressDHT drops all four Huffman table segments.
    /// </summary>
    public enum Style
    {
      /// <summary>Complete JPEG picture.</summary>
      Fixed,
      /// <summary>JPEG picture without Huffman tables, which readers of Motion JPEG A take as the defaults.</summary>
      SuppressDHT
    }

    /// <summary>
    /// Base table that MakeTable scales by the payload's quality when the payload does not carry
    /// its own tables.
    /// </summary>
    static readonly byte[] LumaQuantizer = {
      16, 11, 12, 14, 12, 10, 16, 14, 13, 14, 18, 17, 16, 19, 24, 40,
      26, 24, 22, 22, 24, 49, 35, 37, 29, 40, 58, 51, 61, 60, 57, 51,
      56, 55, 64, 72, 92, 78, 64, 68, 87, 69, 55, 56, 80, 109, 81, 87,
      95, 98, 103, 104, 103, 62, 77, 113, 121, 112, 100, 120, 92, 101, 103, 99 };

    static readonly byte[] ChromaQuantizer = {
      17, 18, 18, 24, 21, 24, 47, 26, 26, 47, 99, 66, 56, 66, 99, 99,
      99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
      99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
      99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

    /// <summary>
    /// Huffman table data as a DHT segment holds it: sixteen counts of codes per code length, then
    /// the symbols those codes stand for.
    /// </summary>
    static readonly byte[] LumaDcCodeLengths = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
    static readonly byte[] ChromaDcCodeLengths = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
    static readonly byte[] DcSymbols = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

    static readonly byte[] LumaAcCodeLengths = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
    static readonly byte[] LumaAcSymbols = {
      0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
      0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
      0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
      0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
      0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
      0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
      0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
      0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
      0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
      0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
      0xf9, 0xfa };

    static readonly byte[] ChromaAcCodeLengths = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
    static readonly byte[] ChromaAcSymbols = {
      0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
      0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
      0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
      0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
      0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
      0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
      0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
      0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
      0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
      0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
      0xf9, 0xfa };

    /// <summary>
    /// Kept for its Style, which WriteHeaders reads on every frame.
    /// </summary>
    private JpegVideoProfile profile;

    public JpegVideoFrame(JpegVideoProfile profile) : base(profile)
    {
      this.profile = profile;
    }

    protected override void Assemble(int length)
    {
      JpegPayload first = Packets.Count == 0 ? null : Packets[0].Payload as JpegPayload;
      // Only types 0 and 1 (4:2:2 and 4:2:0), with or without restart markers, are known.
      if (first == null || (first.Mode & 0x3f) > 1 || first.Mode > 127)
        return;

      // Headers are built apart first because their length is only known once written, and every
      // fragment offset is counted from that length.
      MemoryStream stream = new MemoryStream();
      WriteHeaders(stream, first);
      int header = (int) stream.Length;

      // The scan data goes at its fragment offset after the headers; an end of image marker is
      // added when the sender left it out.
      int end = header;
      foreach (RtpPacket packet in Packets)
      {
        JpegPayload payload = packet.Payload as JpegPayload;
        // The picture's end is the furthest fragment end, so packets may arrive in any order and
        // gaps stay as whatever Buffer held.
        end = Math.Max(end, header + payload.Offset + payload.Length);
      }
      // The two extra bytes leave room for an end of image marker; a frame too large for Buffer is
      // left unassembled, with Length unchanged.
      if (end + 2 > Buffer.Length)
        return;

      stream.ToArray().CopyTo(Buffer, 0);
      foreach (RtpPacket packet in Packets)
      {
        JpegPayload payload = packet.Payload as JpegPayload;
        System.Buffer.BlockCopy(packet.Payload.Buffer, packet.Payload.Offset, Buffer, header + payload.Offset, packet.Payload.Length);
      }
      // Checks the last two bytes written; any other ending gets an end of image marker appended.
      if (Buffer[end - 2] != 0xff || Buffer[end - 1] != 0xd9)
      {
        Buffer[end++] = 0xff;
        Buffer[end++] = 0xd9;
      }
      Length = end;
    }

    private void WriteHeaders(MemoryStream stream, JpegPayload payload)
    {
      byte[] luma = new byte[64], chroma = new byte[64];
      // Quality values 128 and above mean the payload carries its own tables: 64 luma bytes, then
      // 64 chroma bytes. Without those 128 bytes, MakeTable clamps the value to 99.
      if (payload.Quantizer >= 128 && payload.Quantization != null && payload.Quantization.Length >= 128)
      {
        Array.Copy(payload.Quantization, 0, luma, 0, 64);
        Array.Copy(payload.Quantization, 64, chroma, 0, 64);
      }
      else
      {
        MakeTable(LumaQuantizer, payload.Quantizer, luma);
        MakeTable(ChromaQuantizer, payload.Quantizer, chroma);
      }

      // Start of image, the only segment with no length or data.
      Marker(stream, 0xd8, null);
      // The leading byte gives 8-bit precision and table number 0 for luma, 1 for chroma; the
      // frame header links components to these numbers.
      Marker(stream, 0xdb, Concat(new byte[] { 0 }, luma));
      Marker(stream, 0xdb, Concat(new byte[] { 1 }, chroma));
      if (payload.IsRestartHeaderPresent)
        Marker(stream, 0xdd, new byte[] { (byte) (payload.RestartInterval >> 8), (byte) payload.RestartInterval });

      // The payload gives width and height in 8-pixel blocks, so a width of 90 makes 720 pixels.
      int width = payload.Width * 8, height = payload.Height * 8;
      // Type 0 samples luma 2x1 (4:2:2), type 1 samples it 2x2 (4:2:0).
      byte sampling = (byte) ((payload.Mode & 0x3f) == 0 ? 0x21 : 0x22);
      // Frame header data: 8-bit precision, height, width, then three components numbered 0 to 2,
      // each with its sampling factors and quantization table.
      Marker(stream, 0xc0, new byte[] { 8, (byte) (height >> 8), (byte) height, (byte) (width >> 8), (byte) width, 3,
        0, sampling, 0, 1, 0x11, 1, 2, 0x11, 1 });

      if (profile.Style != Style.SuppressDHT)
      {
        Marker(stream, 0xc4, Concat(new byte[] { 0x00 }, Concat(LumaDcCodeLengths, DcSymbols)));
        Marker(stream, 0xc4, Concat(new byte[] { 0x10 }, Concat(LumaAcCodeLengths, LumaAcSymbols)));
        Marker(stream, 0xc4, Concat(new byte[] { 0x01 }, Concat(ChromaDcCodeLengths, DcSymbols)));
        Marker(stream, 0xc4, Concat(new byte[] { 0x11 }, Concat(ChromaAcCodeLengths, ChromaAcSymbols)));
      }

      // Scan header: the three components with their DC and AC Huffman tables (0 for luma, 1 for
      // chroma), spectral range 0 to 63 and no successive approximation.
      Marker(stream, 0xda, new byte[] { 3, 0, 0x00, 1, 0x11, 2, 0x11, 0, 63, 0 });
    }

    /// <summary>
    /// Scales a standard table by the quality factor q (1 to 99), as libjpeg does.
    /// </summary>
    private static void MakeTable(byte[] table, int q, byte[] result)
    {
      // Quality 50 gives scale 100 and leaves each value as it is; quality 25 gives scale 200, so
      // 16 becomes (16*200+50)/100 = 32; quality 75 gives scale 50, so 16 becomes 8.
      int factor = Math.Min(Math.Max(q, 1), 99);
      int scale = factor < 50 ? 5000 / factor : 200 - factor * 2;
      for (int i = 0; i < 64; i++)
        result[i] = (byte) Math.Min(Math.Max((table[i] * scale + 50) / 100, 1), 255);
    }

    private static byte[] Concat(byte[] a, byte[] b)
    {
      byte[] c = new byte[a.Length + b.Length];
      a.CopyTo(c, 0);
      b.CopyTo(c, a.Length);
      return c;
    }

    /// <summary>
    /// Writes a marker byte pair and, when data is given, a big-endian length that counts its own
    /// two bytes, so 65 bytes of data give a length of 67.
    /// </summary>
    private static void Marker(MemoryStream stream, byte marker, byte[] data)
    {
      stream.WriteByte(0xff);
      stream.WriteByte(marker);
      if (data == null)
        return;
      stream.WriteByte((byte) ((data.Length + 2) >> 8));
      stream.WriteByte((byte) (data.Length + 2));
      stream.Write(data, 0, data.Length);
    }
  }
}
