using System;
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Track fragment run box.
	/// </summary>
    /// <remarks>
	/// <para>The track fragment run box specifies the samples within a movie fragment.</para>
    /// <para>The fragment length can be given in samples or in time, as set by the flags.</para>
    /// <para>Some fields may or may not be present in a fragment and depending on the presence, may have different
    /// meanings or require different units. The sizes of all the fields can be computed solely from these flags.</para>
    /// </remarks>
	public class TrackRun : FullBox
	{
		/// <summary>
		/// The data offset is only kept or written when OffsetPresent is set in the box flags.
		/// </summary>
		private int offset;
		/// <summary>
		/// This holds the first-sample flags, separate from the box flags that GetFlag and SetFlag
		/// use.
		/// </summary>
		private uint flags;

        /// <summary>
        /// Samples can only come from Read; nothing here adds them to a new run.
        /// </summary>
        private List<Sample> samples;
		
		/// <summary>
		/// A single sample within a track run.
		/// </summary>
		public class Sample
		{
			private uint duration;
			private uint size;
			private uint flags;
			private uint composition;
			
			/// <summary>
			/// Get the size of samples in this track run.
			/// </summary>
			/// <param name="run">Track run.</param>
			/// <returns>Size of samples.</returns>
			public static uint GetSize(TrackRun run)
			{
				// Each sample carries only the fields flagged on the run. With duration and size
				// set that is 8 bytes per sample.
				uint size = 0;

                if (run.SampleDurationPresent)
                {
				    size += sizeof(uint);
                }

                if (run.SampleSizePresent)
                {
				    size += sizeof(uint);
                }

                if (run.SampleFlagsPresent)
                {
				    size += sizeof(uint);
                }

                if (run.CompositionTimeOffsetPresent)
                {
				    size += sizeof(uint);
                }

				return size;
			}

			/// <summary>
			/// Read the sample from either a file or a block of bytes.
			/// </summary>
			/// <param name="run">Track run.</param>
			/// <param name="reader">Read from this reader.</param>
			public static Sample Read(TrackRun run, BinaryReader reader)
			{
				// Fields absent from the run stay zero in the sample.
				Sample sample = new Sample();

                if (run.SampleDurationPresent)
                {
                    sample.duration = reader.ReadUInt32();
                }

                if (run.SampleSizePresent)
                {
                    sample.size = reader.ReadUInt32();
                }

                if (run.SampleFlagsPresent)
                {
                    sample.flags = reader.ReadUInt32();
                }

                if (run.CompositionTimeOffsetPresent)
                {
                    sample.composition = reader.ReadUInt32();
                }

                return sample;
			}
			
			/// <summary>
			/// Construct a sample.
			/// </summary>
			protected Sample()
			{
                duration = 0;
                size = 0;
                flags = 0;
                composition = 0;
			}
			
			/// <summary>
			/// Write the track run sample out to a file.
			/// </summary>
			/// <param name="run">Track run.</param>
			/// <param name="writer">Write to this writer.</param>
			public void Write(TrackRun run, BinaryWriter writer)
			{
                // The same flags must be set on the run for write as for read, or the field layout
                // changes.
                if (run.SampleDurationPresent)
                {
                    writer.Write(duration);
                }

                if (run.SampleSizePresent)
                {
                    writer.Write(size);
                }

                if (run.SampleFlagsPresent)
                {
                    writer.Write(flags);
                }

                if (run.CompositionTimeOffsetPresent)
                {
                    writer.Write(composition);
                }
			}
		}
		
        /// <summary>
        /// Construct a track run.
        /// </summary>
		public TrackRun()
            : base(BoxType.trun, 0, 0)
		{
			samples = new List<Sample>();
		}
		
		/// <summary>
		/// Construct a track run from an existing position, size.
		/// </summary>
		/// <param name="position">Absolute position of box in the file.</param>
		/// <param name="size">Size of box, in bytes.</param>
		public TrackRun(long position, uint size)
            : base(position, size, BoxType.trun)
		{
			samples = new List<Sample>();
		}
		
		/// <summary>
		/// True iff data-offset is present.
		/// </summary>
		public bool OffsetPresent
		{
			get
			{
                // Flag bits are from the low 24 bits of the full-box flags; Read depends on the
                // base read having filled them first.
                return GetFlag(0x000001);
			}
			set
			{
                SetFlag(0x000001, value);
			}
		}

		/// <summary>
		/// True iff first sample flags is present
		/// </summary>
		public bool FirstSampleFlagsPresent
		{
			get
			{
                return GetFlag(0x000004);
			}
			set
			{
                SetFlag(0x000004, value);
			}
		}

		/// <summary>
		/// True iff duration of each sample is present
		/// </summary>
		public bool SampleDurationPresent
		{
			get
			{
                return GetFlag(0x000100);
			}
			set
			{
                SetFlag(0x000100, value);
			}
		}

		/// <summary>
		/// True iff size of each sample is present
		/// </summary>
		public bool SampleSizePresent
		{
			get
			{
                return GetFlag(0x000200);
			}
			set
			{
                SetFlag(0x000200, value);
			}
		}

        /// <summary>
        /// True iff sample flags are present.
        /// </summary>
		public bool SampleFlagsPresent
		{
			get
			{
                return GetFlag(0x000400);
			}
			set
			{
                SetFlag(0x000400, value);
			}
		}

        /// <summary>
        /// True iff time offset of each sample is present
        /// </summary>
		public bool CompositionTimeOffsetPresent
		{
			get
			{
                return GetFlag(0x000800);
			}
			set
			{
                SetFlag(0x000800, value);
			}
		}

		/// <summary>
		/// Number of samples in the fragment.
		/// </summary>
		public int SampleCount
		{
			get
			{
				return samples.Count;
			}
		}

        /// <summary>
        /// Retrieve a sample.
        /// </summary>
        /// <param name="index">Sample index.</param>
        /// <returns>Sample.</returns>
        public Sample this[int index]
        {
            get
            {
                return samples[index];
            }
        }
		
		/// <summary>
		/// Box size.
		/// </summary>
		/// <returns>Size of the box, including atom header and all sub-atoms.</returns>
		protected internal override uint GetSize()
		{
			uint size = base.GetSize();
			
			// Sample count.
			size += sizeof(int);
			
			// Optional fields come in this order: count, then offset, then first-sample flags,
			// then the samples.
			if (OffsetPresent)
            {
                size += sizeof(int);
            }
			if (FirstSampleFlagsPresent)
            {
                size += sizeof(uint);
            }

			// Every sample has the same size, so this is per-sample size times count; for example
			// 3 samples of 8 bytes add 24.
			size += Sample.GetSize(this) * (uint)samples.Count;
			
			return size;
		}
		
		/// <summary>
		/// Read the box from either a file or a block of bytes.
		/// </summary>
		/// <param name="reader">Read from this reader.</param>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);

        	// The count is read before the optional fields and checked against the space left.
        	int count = reader.ReadInt32();

            if (OffsetPresent)
            {
        	    offset = reader.ReadInt32();
            }
            if (FirstSampleFlagsPresent)
            {
        	    flags = reader.ReadUInt32();
            }

			long remaining = GetNextPosition() - reader.BaseStream.Position;
			uint sampleSize = Sample.GetSize(this);
			// A negative count, or samples that cannot fit before the box end, is rejected before
			// reading. When no per-sample field is flagged the size is zero, so any non-negative
			// count passes.
			if (count < 0 || (long)count * sampleSize > remaining)
			{
				throw new InvalidDataException();
			}

			for (int i = 0; i < count; i++)
			{ 
            	Sample sample = Sample.Read(this, reader);
				samples.Add(sample);
			}
		}
		
		/// <summary>
		/// Write the box out to a file.
		/// </summary>
		/// <param name="writer">Write to this writer.</param>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);

            // The count comes from the list, not from a stored value.
            writer.Write(samples.Count);

            if (OffsetPresent)
            {
                writer.Write(offset);
            }
            if (FirstSampleFlagsPresent)
            {
        	    writer.Write(flags);
            }

            foreach (Sample sample in samples)
            {
                sample.Write(this, writer);
            }
		}
	}
}
