/*
 * Holds a buffer and the offset of a picture, parses its header when asked, and turns a row number
 * into the absolute position of that row's coded data. Header stays null until Parse runs.
 * GetBitStreamOffset works without Parse: on first use it reads a table of big-endian 32-bit
 * entries starting 368 bytes past offset and caches it, and every returned position is counted
 * from offset + 640.
 */
using System;

namespace Obratia.Soa.Codecs.DnxHD
{
    public class DnxHDPicture
    {
        private DnxHDPictureHeader header;
        /// <summary>
        /// Null until the first successful GetBitStreamOffset call, then reused for every later
        /// row.
        /// </summary>
        private int[] macroBlockIndices;
        private int offset;
        private byte[] source;

        public DnxHDPicture(byte[] source, int offset)
        {
            this.source = source;
            this.offset = offset;
        }

        public void Parse()
        {
            header = new DnxHDPictureHeader();
            header.Parse(source, offset);
        }

        public int GetBitStreamOffset(int row)
        {
            if (macroBlockIndices == null)
            {
                // The control bytes end at offset + 367, so at least 368 bytes must follow offset.
                if (offset < 0 || source.Length - offset < 48 + 320)
                {
                    throw new FormatException("Invalid Macro Block Scan Indices Control");
                }

                // Bytes 314 and 315 are not checked, and byte 317 holds the entry count.
                if (source[48 + offset + 311]!= 0x02
                    || source[48 + offset+ 312]!=0x00 
                    || source[48 + offset + 313]!=0x00
                    || source[48 + offset + 316] != 0x00
                    || source[48 + offset + 318] != 0x00
                    || source[48 + offset + 319] != 0x10)
                {
                    throw new FormatException("Invalid Macro Block Scan Indices Control");
                }

                // A byte, so at most 255 entries of four bytes each.
                byte count = source[48 + offset + 317];

                // For example, a count of 3 needs 368 + 12 = 380 bytes past offset.
                if (source.Length - offset < 48 + 320 + count * 4)
                {
                    throw new FormatException("Invalid Macro Block Scan Indices Control");
                }

                int[] indices = new int[count];

                for (int i = 0; i < count; ++i)
                {
                    // Big-endian: bytes 00 00 01 20 give 288; a top byte of 0x80 or more gives a
                    // negative value, rejected below.
                    indices[i] = source[48+offset + 320 + i * 4] << 24 | source[48+offset + 321 + i * 4] << 16 | source[48+offset + 322 + i * 4] << 8 | source[48+offset + 323 + i * 4];
                }

                // Assigned only after every entry is read, so a thrown FormatException leaves the
                // cache null and the next call reads again.
                macroBlockIndices = indices;
            }

            if (row < 0 || row >= macroBlockIndices.Length)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            int index = macroBlockIndices[row];
            // The long cast keeps a large index from overflowing; an index equal to the bytes left
            // after offset + 640 is still accepted.
            if (index < 0 || (long)48 + offset + 592 + index > source.Length)
            {
                throw new FormatException("Invalid Macro Block Scan Index");
            }

            // With offset 0 and index 288 this returns 928.
            return 48 + offset+ 592 + index;
        }

        public DnxHDPictureHeader Header { get { return header; } }
    
    }
}
