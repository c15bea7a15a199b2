/*
 * Validates a picture header of at least 44 bytes at an offset and decodes it into read-only
 * fields. Parse checks the length, then the five-byte prefix, then fixed bits in bytes 5, 6, 33
 * and 34, throwing FormatException at the first mismatch; fields assigned before a failure keep
 * their new values. Multi-byte fields are big-endian.
 */
using System;

namespace Obratia.Soa.Codecs.DnxHD
{
    public class DnxHDPictureHeader
    {
        private int fieldFrameCount;
        private bool crcFlag;
        private int imageHeight;
        private int imageWidth;
        private int numberOfActiveLines;
        private int bitDepth;
        private bool interlaced;
        private int compressionID;

        public int FieldsPerFrame 
        { 
            // Before Parse the count is 0, so this returns 2; after Parse only a count of 1 gives
            // 1, while 2 or 3 give 2.
            get { return fieldFrameCount == 1 ? 1 : 2; } 
        }

        public int ImageHeight { get { return imageHeight; } }
        
        public int ImageWidth { get { return imageWidth; } }
        
        public int CompressionID { get { return compressionID; } }
        
        public int BitDepth { get { return bitDepth; } }

        public void Parse(byte[] source, int offset)
        {
            // The highest byte read is offset + 43, hence the 44-byte minimum.
            if (offset < 0 || source.Length - offset < 44)
            {
                throw new FormatException("Invalid header size");
            }

            if (source[offset] != 0x00
                || source[offset + 1] != 0x00
                || source[offset + 2] != 0x02
                || source[offset + 3] != (byte)0x80
                || source[offset + 4] != 0x01)
            {
                throw new FormatException("Invalid header prefix");
            }

            // The upper six bits must be zero; the low two bits hold the field count.
            if ((source[offset + 5] & 0xFC) != 0)
            {
                throw new FormatException("Invalid coding control A");
            }

            fieldFrameCount = source[offset + 5] & 0x03;

            if (fieldFrameCount == 0)
            {
                throw new FormatException("Invalid field count");
            }

            // Every bit but 0x10 must match 0x80, so only 0x80 or 0x90 pass, and 0x10 is the CRC
            // flag.
            if ((source[offset + 6] & 0xEF) != 0x80)
            {
                throw new FormatException("Invalid coding control A");
            }

            crcFlag = (source[offset + 6] & 0x10) == 0x10;

            // Two bytes 0x04 0x38 give 1080; byte 28 is skipped before the active line count.
            imageHeight = source[offset + 24] << 8 | source[offset + 25];
            imageWidth = source[offset + 26] << 8 | source[offset + 27];
            numberOfActiveLines = source[offset + 29] << 8 | source[offset + 30];

            // The low five bits must be 0x18; the top three give the depth, 1 meaning 8 and any
            // other value 10, so 0x38 gives 8 and 0x58 gives 10.
            if ((source[offset + 33] & 0x1F) != 0x18)
            {
                throw new FormatException("Invalid coding control A");
            }
            
            bitDepth = (source[offset + 33] & 0xE0) >> 5 == 0x01 ? 8 : 10;

            // Only 0x88 or 0x8C pass; bit 0x04 sets interlaced.
            if ((source[offset + 34] & 0xFB) != 0x88)
            {
                throw new FormatException("Invalid coding control A");
            }

            interlaced = (source[offset + 34] & 0x04) == 0x04;

            // Bytes 00 00 04 D3 give 1235, the number used in names such as
            // CompressionId1235Table.
            compressionID = source[offset + 40] << 24 | source[offset + 41] << 16 | source[offset + 42] << 8 | source[offset + 43];
        }
    }
}
