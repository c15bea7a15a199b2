/*
 * Supplies ten fixed 64-entry byte tables overriding the same DnxHDTable<byte> properties, with
 * the same IDs and in the same order, as DnxHDChromaQuantizationTable, but with values of its own.
 * Each getter returns a newly built array per read, so a caller may change its copy without
 * touching later results. The constructor forwards compressionId to the base class without
 * checking it.
 */
namespace Obratia.Soa.Codecs.DnxHD
{
    /// <summary>
    /// Values here stay within 31 to 107, so every literal fits a byte without a cast.
    /// </summary>
    internal class DnxHDLumaQuantizationTable : DnxHDTable<byte>
    {
        /// <summary>
        /// Passes compressionId on unchanged; nothing in this class reads it.
        /// </summary>
        public DnxHDLumaQuantizationTable(int compressionId)
            : base(compressionId)
        {
        }

        /// <summary>
        /// Holds the one value below 32 in this class, the 31 that opens its fourth group of eight.
        /// </summary>
        public override byte[] CompressionId1235Table
        {
            get
            {
                return new byte[] { 32,32,32,32,33,35,38,39,32,33,32,33,36,36,39,42,
                                    32,32,33,36,35,37,41,43,31,33,34,36,36,40,42,48,
                                    32,34,36,37,39,42,46,51,36,37,37,39,41,46,51,55,
                                    37,39,41,41,47,50,55,56,41,42,41,44,50,53,60,60 };
            }
        }

        /// <summary>
        /// Same 64 values as CompressionId1253Table, returned as a separate array.
        /// </summary>
        public override byte[] CompressionId1237Table
        {
            get
            {
                return new byte[] { 32, 32, 36, 37, 41, 44, 54, 60, 33, 34, 36, 39, 43, 51, 62, 78,
                                    34, 36, 38, 41, 49, 59, 73, 79, 37, 38, 40, 47, 55, 66, 80, 95,
                                    38, 41, 46, 54, 63, 79, 93, 96, 46, 47, 56, 64, 78, 90, 97, 98,
                                    49, 58, 66, 78, 89, 97, 102, 98, 61, 65, 82, 87, 100, 104, 99, 99 };
            }
        }

        /// <summary>
        /// Listed sixteen per line, which is only formatting; it still has 64 entries.
        /// </summary>
        public override byte[] CompressionId1238Table
        {
            get
            {
                return new byte[] { 32, 32, 33, 33, 37, 37, 41, 42, 32, 34, 33, 35, 36, 38, 41, 43, 
                                    33, 33, 33, 36, 37, 39, 41, 44, 33, 33, 35, 36, 38, 40, 44, 50, 
                                    33, 36, 35, 38, 39, 44, 49, 51, 38, 36, 38, 39, 44, 47, 51, 58, 
                                    38, 39, 41, 44, 47, 51, 57, 59, 41, 42, 45, 47, 53, 55, 57, 57 };
            }
        }

        /// <summary>
        /// Holds the largest value in this class, 107, in its last group of eight.
        /// </summary>
        public override byte[] CompressionId1252Table
        {
            get
            {
                return new byte[]{32,32,36,36,40,40,55,60,
                                  34,36,37,40,41,48,57,82,
                                  35,36,41,41,46,52,73,82,
                                  37,40,42,45,50,65,80,87,
                                  39,41,44,49,62,78,88,90,
                                  41,44,49,58,73,90,95,95,
                                  43,52,55,68,90,100,97,93,
                                  52,53,71,82,107,103,99,99 };
            }
        }

        /// <summary>
        /// Unlike the chroma pair, this table and CompressionId1250Table already differ in their
        /// first group of eight.
        /// </summary>
        public override byte[] CompressionId1251Table
        {
            get
            {
                return new byte[] { 32,32,34,34,35,36,41,44,
                                    32,34,35,36,38,39,43,46,
                                    34,35,36,38,38,41,43,46,
                                    35,37,38,38,40,40,44,55,
                                    36,38,38,40,39,44,50,58,
                                    38,38,40,40,44,48,53,61,
                                    38,40,41,42,46,48,58,62,
                                    39,40,41,43,50,55,62,62 };
            }
        }

        /// <summary>
        /// Ends with 63, 63, the highest values among the 1250 and 1251 tables of this class.
        /// </summary>
        public override byte[] CompressionId1250Table
        {
            get
            {
                return new byte[] { 32,32,35,35,36,36,41,43,
                                    32,34,35,36,37,39,43,47,
                                    33,34,36,38,38,42,42,50,
                                    34,36,38,38,41,40,47,54,
                                    35,38,39,40,39,45,49,58,
                                    38,39,40,39,46,47,54,60,
                                    38,39,41,46,46,48,57,62,
                                    40,41,44,45,49,54,63,63 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 50.
        /// </summary>
        public override byte[] CompressionId1241Table
        {
            get
            {
                return new byte[] { 32,32,35,36,39,40,45,45,
                                    33,34,37,39,40,43,46,46,
                                    34,36,38,38,42,47,46,46,
                                    37,38,38,41,46,45,47,49,
                                    38,39,41,45,45,47,48,50,
                                    38,39,43,44,46,47,49,48,
                                    37,39,40,44,45,48,48,49,
                                    37,37,42,43,46,47,49,49 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 52.
        /// </summary>
        public override byte[] CompressionId1242Table
        {
            get
            {
                return new byte[] { 32,32,35,36,38,37,40,42,
                                    33,34,35,37,37,37,45,49,
                                    33,33,37,37,36,46,48,50,
                                    33,36,36,37,44,46,52,51,
                                    35,37,39,41,48,52,51,50,
                                    37,38,42,50,50,50,49,49,
                                    37,44,49,49,50,49,51,47,
                                    45,47,47,48,51,52,47,47 };
            }
        }

        /// <summary>
        /// Values stay between 32 and 48.
        /// </summary>
        public override byte[] CompressionId1243Table
        {
            get
            {
                return new byte[] { 32,32,35,35,38,40,44,45,
                                    32,33,35,35,39,42,44,45,
                                    33,35,34,37,41,42,45,45,
                                    35,35,37,40,41,44,45,48,
                                    35,37,38,40,43,45,47,48,
                                    36,36,38,40,45,47,48,47,
                                    35,36,38,41,45,46,47,48,
                                    36,37,39,41,44,45,47,47 };
            }
        }

        /// <summary>
        /// Same values as CompressionId1237Table; both listings must be edited together to keep the
        /// IDs equal.
        /// </summary>
        public override byte[] CompressionId1253Table
        {
            get
            {
                return new byte[] { 32, 32, 36, 37, 41, 44, 54, 60, 33, 34, 36, 39, 43, 51, 62, 78,
                                    34, 36, 38, 41, 49, 59, 73, 79, 37, 38, 40, 47, 55, 66, 80, 95,
                                    38, 41, 46, 54, 63, 79, 93, 96, 46, 47, 56, 64, 78, 90, 97, 98,
                                    49, 58, 66, 78, 89, 97, 102, 98, 61, 65, 82, 87, 100, 104, 99, 99 };
            }
        }
    }
}
