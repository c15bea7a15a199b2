/*
 * Maps a compression ID, fixed at construction, to one of ten per-ID arrays of element type T.
 * Each subclass supplies all ten arrays for one kind of table. Callers read Table and must handle
 * null for an ID outside the switch.
 */
namespace Obratia.Soa.Codecs.DnxHD
{
    /// <summary>
    /// One table per compression ID; Table gives the one for the ID passed to the constructor,
    /// or null when no table matches that ID.
    /// </summary>
    internal abstract class DnxHDTable<T>
    {
        /// <summary>
        /// Set once in the constructor and read only by Table, so one instance always resolves to
        /// the same property.
        /// </summary>
        private int compressionId;

        protected DnxHDTable(int compressionId)
        {
            this.compressionId = compressionId;
        }

        public T[] Table
        {
            get
            {
                // Each read re-runs the switch and the subclass getter, so whether the array is
                // shared or rebuilt depends on the subclass. For example, ID 1238 returns
                // CompressionId1238Table, while 1236 returns null.
                switch (compressionId)
                {
                    case 1235: return CompressionId1235Table;
                    case 1237: return CompressionId1237Table;
                    case 1238: return CompressionId1238Table;
                    case 1241: return CompressionId1241Table;
                    case 1242: return CompressionId1242Table;
                    case 1243: return CompressionId1243Table;
                    case 1250: return CompressionId1250Table;
                    case 1251: return CompressionId1251Table;
                    case 1252: return CompressionId1252Table;
                    case 1253: return CompressionId1253Table;
                    default: return null;
                }
            }
        }

        public abstract T[] CompressionId1235Table { get; }
        public abstract T[] CompressionId1237Table { get; }
        public abstract T[] CompressionId1238Table { get; }
        public abstract T[] CompressionId1241Table { get; }
        public abstract T[] CompressionId1242Table { get; }
        public abstract T[] CompressionId1243Table { get; }
        public abstract T[] CompressionId1250Table { get; }
        public abstract T[] CompressionId1251Table { get; }
        public abstract T[] CompressionId1252Table { get; }
        public abstract T[] CompressionId1253Table { get; }
    }
}
