/*
 * Supplies ten fixed 64-entry byte tables by overriding DnxHDTable<byte>, one property per
 * compression ID in its name. Every getter builds a new array on each read, so repeated reads
 * allocate each time, and a caller that keeps or changes a returned array never affects later
 * reads. The constructor only forwards compressionId to the base class and does not use it here.
 * DnxHDLumaQuantizationTable overrides the same ten IDs in the same order with values of its own.
 */
namespace Obratia.Soa.Codecs.DnxHD
{
    /// <summary>
    /// Entries are bytes, so every value must fit 0 to 255; the largest here is 134, in
    /// CompressionId1252Table.
    /// </summary>
    internal class DnxHDChromaQuantizationTable : DnxHDTable<byte>
    {
        /// <summary>
        /// compressionId is not checked here; it is passed unchanged to the base constructor.
        /// </summary>
        public DnxHDChromaQuantizationTable(int compressionId)
            : base(compressionId)
        {
        }

        /// <summary>
        /// Listed eight values per line; like every table in this class it holds exactly 64 values
        /// and begins with 32, 32.
        /// </summary>
        public override byte[] CompressionId1235Table
        {
            get
            {
                return new byte[] { 32,32,33,34,39,41,54,59,
                                    33,34,35,38,43,49,58,84,
                                    34,37,39,44,46,55,74,87,
                                    40,42,47,48,58,70,87,86,
                                    43,50,56,63,72,94,91,82,
                                    55,63,65,75,93,89,85,73,
                                    61,67,82,81,83,90,79,73,
                                    74,84,75,78,90,85,73,73 };
            }
        }

        /// <summary>
        /// Listed sixteen per line, which is only layout: it still has 64 entries, and
        /// CompressionId1253Table returns the same 64 values.
        /// </summary>
        public override byte[] CompressionId1237Table
        {
            get
            {
                return new byte[] { 32, 32, 38, 39, 47, 51, 77, 83, 36, 39, 41, 48, 55, 74, 85, 95,
                                    39, 45, 53, 58, 72, 83, 105, 89, 51, 58, 66, 73, 82, 109, 92, 95,
                                    57, 75, 78, 89, 105, 95, 93, 96, 81, 82, 99, 99, 94, 90, 97, 98,
                                    83, 96, 97, 93, 89, 97, 102, 98, 90, 94, 92, 88, 100, 104, 99, 99 };
            }
        }

        /// <summary>
        /// Also sixteen per line, but its values part from CompressionId1237Table from the third
        /// entry on.
        /// </summary>
        public override byte[] CompressionId1238Table
        {
            get
            {
                return new byte[] { 32, 32, 34, 34, 40, 41, 55, 61, 35, 35, 35, 39, 42, 52, 62, 75,
                                    35, 39, 41, 44, 52, 58, 68, 77, 43, 45, 48, 53, 58, 65, 74, 80,
                                    45, 55, 59, 63, 66, 74, 76, 89, 59, 65, 66, 70, 77, 73, 90, 84,
                                    63, 66, 74, 76, 73, 82, 86, 82, 65, 70, 73, 73, 77, 80, 82, 82 };
            }
        }

        /// <summary>
        /// Holds the three largest values in this class, 134, 129 and 128, all above 127, so an
        /// sbyte element type could not hold them.
        /// </summary>
        public override byte[] CompressionId1252Table
        {
            get
            {
                return new byte[]{32, 32, 37, 38, 49, 53, 65, 66,
                                  35, 37, 40, 49, 56, 64, 65, 82, 
                                  36, 42, 50, 56, 64, 67, 73, 85,
                                  46, 50, 57, 63, 71, 72, 89, 87,
                                  49, 58, 65, 72, 78, 88, 88, 90, 
                                  60, 64, 74, 81, 84, 90, 95, 134,
                                  62, 74, 77, 80, 90, 114, 129, 125,
                                  74, 74, 90, 100, 128, 125, 116, 116 };
            }
        }

        /// <summary>
        /// Its first 40 entries match CompressionId1250Table; only the last 24 differ, each by at
        /// most three.
        /// </summary>
        public override byte[] CompressionId1251Table
        {
            get
            {
                return new byte[] { 32, 32, 35, 36, 40, 42, 51, 51,
                                    35, 36, 39, 39, 43, 51, 52, 55,
                                    36, 41, 41, 43, 51, 53, 54, 56,
                                    43, 44, 45, 50, 54, 54, 55, 57,
                                    45, 48, 50, 51, 55, 58, 59, 58,
                                    48, 50, 49, 57, 58, 62, 58, 61,
                                    48, 51, 56, 58, 62, 61, 59, 62,
                                    52, 52, 60, 61, 59, 59, 62, 62 };
            }
        }

        /// <summary>
        /// Differs from CompressionId1251Table only in its sixth to eighth groups of eight.
        /// </summary>
        public override byte[] CompressionId1250Table
        {
            get
            {
                return new byte[] { 32, 32, 35, 36, 40, 42, 51, 51,
                                    35, 36, 39, 39, 43, 51, 52, 55,
                                    36, 41, 41, 43, 51, 53, 54, 56,
                                    43, 44, 45, 50, 54, 54, 55, 57,
                                    45, 48, 50, 51, 55, 58, 59, 58,
                                    49, 52, 49, 57, 58, 62, 58, 60,
                                    51, 51, 56, 58, 62, 61, 59, 62,
                                    52, 52, 60, 61, 59, 59, 63, 63 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 50, a narrow spread next to the 1237 or 1252 tables.
        /// </summary>
        public override byte[] CompressionId1241Table
        {
            get
            {
                return new byte[] { 32, 32, 37, 40, 41, 41, 45, 45,
                                    36, 37, 41, 41, 42, 45, 46, 48,
                                    38, 40, 41, 43, 45, 47, 48, 46,
                                    40, 42, 44, 44, 46, 48, 47, 49,
                                    42, 44, 45, 45, 47, 47, 48, 50,
                                    45, 46, 44, 45, 46, 47, 49, 48,
                                    46, 42, 45, 47, 45, 48, 49, 49,
                                    41, 43, 46, 45, 46, 48, 49, 49 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 63.
        /// </summary>
        public override byte[] CompressionId1242Table
        {
            get
            {
                return new byte[] { 32, 32, 45, 45, 51, 47, 45, 47,
                                    37, 45, 44, 49, 41, 47, 50, 51,
                                    42, 38, 44, 40, 47, 51, 49, 51,
                                    37, 42, 43, 51, 49, 48, 52, 54,
                                    40, 44, 54, 46, 51, 52, 54, 53,
                                    46, 51, 47, 55, 54, 53, 53, 60,
                                    48, 49, 55, 54, 52, 55, 62, 60,
                                    47, 50, 49, 49, 59, 63, 60, 60 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 49.
        /// </summary>
        public override byte[] CompressionId1243Table
        {
            get
            {
                return new byte[] { 32, 32, 37, 39, 41, 42, 45, 45,
                                    36, 36, 39, 41, 43, 45, 46, 45,
                                    37, 41, 41, 43, 45, 44, 45, 46,
                                    43, 42, 43, 46, 44, 45, 46, 48,
                                    43, 44, 47, 45, 44, 46, 47, 49,
                                    44, 46, 44, 45, 45, 47, 48, 47,
                                    44, 42, 46, 44, 45, 46, 47, 48,
                                    41, 43, 45, 44, 45, 46, 47, 47 };
            }
        }

        /// <summary>
        /// Same values as CompressionId1237Table but built as a separate literal, so editing only
        /// one of the two makes the IDs diverge.
        /// </summary>
        public override byte[] CompressionId1253Table
        {
            get
            {
                return new byte[] { 32, 32, 38, 39, 47, 51, 77, 83, 36, 39, 41, 48, 55, 74, 85, 95,
                                       39, 45, 53, 58, 72, 83, 105, 89, 51, 58, 66, 73, 82, 109, 92, 95,
                                       57, 75, 78, 89, 105, 95, 93, 96, 81, 82, 99, 99, 94, 90, 97, 98,
                                       83, 96, 97, 93, 89, 97, 102, 98, 90, 94, 92, 88, 100, 104, 99, 99 };
            }
        }
    }
}
