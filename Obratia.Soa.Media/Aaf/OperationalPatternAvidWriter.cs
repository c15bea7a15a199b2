/*
 * Configures the base Writer for the Avid operational pattern by reporting that pattern's UL and
 * holding an edit rate, an alternate timeline, a channel count and an ancillary-data flag as
 * settable state. It also narrows the base writer's partition hooks: header metadata goes only
 * into header partitions, index tables only into header or footer partitions, and no essence
 * container labels are offered.
 */
using System.Collections.Generic;

using Obratia.Soa.IO;
using Obratia.Soa.Media.Mxf;

namespace Obratia.Soa.Media.Aaf
{
	/// <summary>
	/// Avid operational pattern writer.
	/// </summary>
	public class OperationalPatternAvidWriter : Writer
	{
        /// <summary>
        /// Edit rate. Defaults to 30000/1001 FPS
        /// </summary>
		private Rational rate;
        /// <summary>
        /// Created once in the constructor and exposed only through a getter, so callers fill this
        /// same instance rather than replacing it.
        /// </summary>
        private Timeline alternate;
		private int channels;

        private bool hasAncillaryData;

		public OperationalPatternAvidWriter()
		{
			rate = new Rational(30000, 1001);
            alternate = new Timeline();
		}

		public override UL OperationalPattern
		{
			get
			{
				return AUID.MXF_OPERATIONAL_PATTERN_AVID;
			}
		}

		public override Rational EditRate
		{
			get
			{
				return rate;
			}
			set
			{
				rate = value;
			}
		}

        public Timeline Alternate
        {
            get
            {
                return alternate;
            }
        }

        public virtual int Channels
        {
            get
            {
                return channels;
            }
            set
            {
                channels = value;
            }
        }

        public virtual bool HasAncillaryData
        {
            get
            {
                return hasAncillaryData;
            }
            set
            {
                hasAncillaryData = value;
            }
        }

		protected override List<UL> GetEssenceContainers()
		{
			List<UL> list = new List<UL>();
			// Returns an empty list, so this writer declares no essence container labels to the
			// base Writer.
			return list;
		}

		protected override void AddHeaderMetadata(Partition partition)
		{
			// Body and footer partitions skip header metadata; only the header partition receives
			// it.
			if (partition.Kind != PartitionKind.Header)
			{
				return;
			}
			base.AddHeaderMetadata(partition);
		}

		protected override void AddIndexTable(Partition partition)
		{
			// Body partitions get no index table; only header and footer partitions do.
			if (partition.Kind != PartitionKind.Header && partition.Kind != PartitionKind.Footer)
			{
				return;
			}
			base.AddIndexTable(partition);
		}
	}
}
