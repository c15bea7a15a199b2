/*
 * Adapts the base writer so header metadata, the index table and the essence container
 * descriptions are added only when the partition passed in is the header partition. No tape source
 * package is produced. It reports its operational pattern through one fixed UL.
 */
using Obratia.Soa;

namespace Obratia.Soa.Media.Mxf
{
	public abstract class OperationalPattern1AWriter : Writer
	{
		public
		OperationalPattern1AWriter()
		{
		}

		public override UL
		OperationalPattern { get { return UL.MXF_OPERATIONAL_PATTERN_1A_MULTITRACK; } }

		protected override void
		AddHeaderMetadata(
		Partition	partition)
		{
			if (partition.Kind != PartitionKind.Header)
			{
				return;
			}

			base.AddHeaderMetadata(partition);
		}

		protected override void
		AddIndexTable(
		Partition	partition)
		{
			if (partition.Kind != PartitionKind.Header)
			{
				return;
			}

			base.AddIndexTable(partition);
		}
		
		protected override void
		AddEssenceContainer(
		Partition	partition)
		{
			if (partition.Kind != PartitionKind.Header)
			{
				return;
			}

			base.AddEssenceContainer(partition);
		}

		/// <summary>
		/// Kept empty, so the content storage gets no tape source package.
		/// </summary>
		protected override void
		AddTapeSourcePackage(
		Partition	partition,
		ContentStorage	storage)
		{
		}

		/// <summary>
		/// Left empty as well: with no tape source package there are no tape tracks.
		/// </summary>
		protected override void
		AddTapeSourcePackageTracks(
		Segment	header,
		SourcePackage	source)
		{
		}
	}
}
