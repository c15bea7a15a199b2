/*
 * Tests for the five-byte prefix 00 00 02 80 01 at an offset, the same prefix that
 * DnxHDPictureHeader.Parse requires.
 */
namespace Obratia.Soa.Codecs.DnxHD
{
    public class DnxHDFrame
    {
        private static bool IsValid(byte[] source, int offset)
        {
            return source[offset] == 0x00
                && source[offset + 1] == 0x00
                && source[offset + 2] == 0x02
                && source[offset + 3] == (byte)0x80
                && source[offset + 4] == 0x01;
        }
    }
}
