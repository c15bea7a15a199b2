using System;
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Track fragment container box.
	/// </summary>
	/// <remarks>
	/// <para>Each track fragment is related to the media within a track. The movie fragment is a logical
	/// grouping of a track's data in a MP4 file; the track holds the information for this overall set of fragments.</para>
	/// <para>The edit list in the movie can be used to insert or delete durations in media, also.</para>
	/// <para>For each media from which the movie derives media data, the fragment has one track fragment</para>
	/// </remarks>
	public class TrackFragment : Box
	{
		/// <summary>
		/// The header is written before all runs, whatever order they held in the file.
		/// </summary>
		private TrackFragmentHeader header;
		private List<TrackRun> runs;
		
		/// <summary>
		/// Construct a track fragment.
		/// </summary>
		public TrackFragment()
            : base(BoxType.traf)
		{
            // A new fragment always has a header; a fragment read from a file has one only if a
            // tfhd child was found.
            header = new TrackFragmentHeader();
			runs = new List<TrackRun>();
		}
		
		/// <summary>
		/// Construct a track fragment from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public TrackFragment(long position, uint size)
            : base(position, size, BoxType.traf)
		{
            header = null;
			runs = new List<TrackRun>();
		}
		
        /// <summary>
        /// Number of run boxes.
        /// </summary>
		public int RunCount
		{
			get
			{
				return runs.Count;
			}
		}
		
        /// <summary>
        /// Get a run box by index.
        /// </summary>
		/// <param name="index">Index of run box.</param>
		/// <returns>Run box.</returns>
		public TrackRun GetRun(int index)
		{
			return runs[index];
		}
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
            if (null != header)
            {
                size += header.GetSize();
            }

			foreach (TrackRun run in runs)
            {
                size += run.GetSize();
			}

			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
						
			long position = reader.BaseStream.Position;
			long end = GetNextPosition();
			// Children are read until the declared end. Runs are kept in file order, and a later
			// tfhd replaces an earlier one.
			while (position < end)
			{
				uint size = reader.ReadUInt32();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
				
				switch (type)
				{
					case BoxType.tfhd: // 0x7466 6864
					{
						header = new TrackFragmentHeader(position, size);
						header.Read(reader);
						break;
					}
					case BoxType.trun: // 0x7472 756E
					{
						TrackRun run = new TrackRun(position, size);
						run.Read(reader);
						runs.Add(run);
						break;
					}
					default:
					{
					    // Other children are skipped and dropped on write.
					    SkipBox.Skip(position, size, type, reader);
						break;
					}
				}

				position = reader.BaseStream.Position;
			}
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);

            if (null != header)
            {
                header.Write(writer);
            }

            foreach (TrackRun run in runs)
            {
                run.Write(writer);
            }
		}
	}
}
