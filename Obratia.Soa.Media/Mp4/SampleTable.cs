/*
 * Groups the per-track 'stbl' child tables and answers sample lookups by combining them. The
 * tables are descriptions, time-to-sample, composition offsets, sizes, sample-to-chunk and chunk
 * offsets. To find a sample's file offset, the code maps the sample to a chunk, takes that chunk's
 * start and adds the sizes of earlier samples in the chunk. While building, AddSampleReferences
 * feeds one run of samples into four tables, with the chunk index from ChunkOffset passed to
 * SampleToChunk. Trim cuts every table back to a duration in the same order. GetSize and Write
 * handle the children in a fixed order and skip null ones.
 */
using System;
using System.IO;

using Obratia.Soa.Media.Mp4.Apple;

namespace Obratia.Soa.Media.Mp4
{
	public class SampleTable : Box
	{
		/// <summary>
		/// A table for writing starts with empty children. No composition-offset table is created,
		/// so none is written.
		/// </summary>
		public SampleTable (FourCharacterCode media) : base (BoxType.stbl)
		{
			this.media = media;
			description = new SampleDescriptionList (media);
			timeToSample = new TimeToSample ();
			compositionOffset = null;
			sampleSize = new SampleSize ();
			sampleToChunk = new SampleToChunk ();
			chunkOffset = new ChunkOffset ();
		}
		
		/// <summary>
		/// A table being read starts with no children, and each one is set only if Read finds its
		/// box.
		/// </summary>
		public SampleTable (FourCharacterCode media, long position, uint size) : base (position, size, BoxType.stbl)
		{
			this.media = media;
			description = null;
			timeToSample = null;
			compositionOffset = null;
			sampleSize = null;
			sampleToChunk = null;
			chunkOffset = null;
		}
		
		public FourCharacterCode MediaType {
			get {
				return media;
			}
		}
		
		public long SampleCount {
			get {
				if (sampleSize == null)
					return 0;
				return sampleSize.Count;
			}
		}
		
		public int SampleDescriptionCount {
			get {
				if (description == null)
					return 0;
				return description.Count;
			}
		}
		
		public SampleDescription GetSampleDescription (int index)
		{
			if (description == null)
				throw new InvalidOperationException ();
			return description[index];
		}
		
		public uint GetSampleDuration (long index)
		{
			if (timeToSample == null)
				throw new InvalidOperationException ();
			return timeToSample.GetSampleDuration (index);
		}
		
		public long GetSampleOffset (long sample)
		{
			if (sampleToChunk == null)
				throw new InvalidOperationException ();
			long first;
			uint count;
			int cd;
			// first is the first sample of the sample's chunk, and chunk indexes ChunkOffset.
			int chunk = sampleToChunk.GetChunkIndex (sample, out first, out count, out cd);
			if (chunkOffset == null)
				throw new InvalidOperationException ();
			long offset = chunkOffset.GetChunkOffset (chunk);
			if (sampleSize == null)
				throw new InvalidOperationException ();
			// When the first description is sound, every sample is assumed to have a fixed size,
			// so the offset is computed directly. For example, with 2 channels, 16 bits per
			// sample, first = 4 and sample = 10, the chunk offset grows by 6 × 2 × 2 = 24.
			if (description[0] is SoundDescription) {
				uint bytes;
				SoundDescription sound = description[0] as SoundDescription;
				SoundDescriptionV1 soundv1 = description[0] as SoundDescriptionV1;
				// A V1 description with one sample per packet uses BytesPerPacket instead of
				// BitsPerSample / 8.
				if (soundv1 != null && soundv1.SamplesPerPacket == 1)
					bytes = soundv1.BytesPerPacket;
				else
					bytes = sound.BitsPerSample / 8;
				long size = (long) sound.Channels * (long) bytes;
				offset += (sample - first) * size;
			} else
				for (long i = first; i < sample; i++)
					offset += sampleSize[i];
			return offset;
		}
		
		public uint GetSampleSize (long sample)
		{
			if (sampleSize == null)
				throw new InvalidOperationException ();
			return sampleSize[sample];
		}
		
		public int GetSampleDescriptionIndex (long sample)
		{
			if (sampleSize == null)
				throw new InvalidOperationException ();
			// Rejects a sample past the end before the chunk table is asked.
			if (sample >= sampleSize.Count)
				throw new ArgumentOutOfRangeException ();
			if (sampleToChunk == null)
				throw new InvalidOperationException ();
			return sampleToChunk.GetSampleDescriptionIndex (sample);
		}
		
		public long GetNextDiscontiguousSample (long sample)
		{
			if (sampleToChunk == null)
				throw new InvalidOperationException ();
			return sampleToChunk.GetNextDiscontiguousSample (sample);
		}
		
		public long GetDuration ()
		{
			if (timeToSample == null)
				throw new InvalidOperationException ();
			return timeToSample.GetDuration ();
		}
		
		public long GetSampleForTime (long time)
		{
			if (timeToSample == null)
				throw new InvalidOperationException ();
			return timeToSample.GetSampleForTime (time);
		}
		
		public void AddSampleDescription (SampleDescription entry)
		{
			description.Add (entry);
		}
		
		/// <summary>
		/// Requires the tables made by the writing constructor, because the table read constructor
		/// leaves them null.
		/// </summary>
		public void AddSampleReferences (uint count, long offset, uint size, uint duration, int description)
		{
			timeToSample.AddSamples (count, duration);
			sampleSize.AddSamples (count, size);
			int chunk = chunkOffset.AddSamples (count, offset, size, description);
			sampleToChunk.AddSamples (count, chunk, description);
		}
		
		public void Trim (long duration)
		{
			timeToSample.Trim (duration);
			// The sample holding the last kept time unit decides how many samples remain. For
			// example, if time 999 falls in sample 9, then 10 samples are kept for duration 1000.
			long sample = timeToSample.GetSampleForTime (duration - 1);
			sampleSize.Trim (sample + 1);
			// Trim on the sample-to-chunk table returns a chunk index, and ChunkOffset keeps chunk
			// + 1 entries.
			int chunk = sampleToChunk.Trim (sample + 1);
			chunkOffset.Trim (chunk + 1);
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			if (description != null)
				size += description.GetSize ();
			if (timeToSample != null)
				size += timeToSample.GetSize ();
			if (compositionOffset != null)
				size += compositionOffset.GetSize ();
			if (sampleSize != null)
				size += sampleSize.GetSize ();
			if (sampleToChunk != null)
				size += sampleToChunk.GetSize ();
			if (chunkOffset != null)
				size += chunkOffset.GetSize ();
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			// Children are accepted in any order. Unknown boxes are skipped by their size.
			for (long p = reader.BaseStream.Position, n = GetNextPosition (); p < n; p = reader.BaseStream.Position) {
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType) FourCharacterCode.ReadUInt32 (reader);
				switch (type) {
				case BoxType.stsd:
					description = new SampleDescriptionList (media, p, size);
					description.Read (reader);
					break;
				case BoxType.stts:
					timeToSample = new TimeToSample (p, size);
					timeToSample.Read (reader);
					break;
				case BoxType.ctts:
					compositionOffset = new CompositionOffset (p, size);
					compositionOffset.Read (reader);
					break;
				case BoxType.stsz:
					sampleSize = new SampleSize (p, size);
					sampleSize.Read (reader);
					break;
				case BoxType.stsc:
					sampleToChunk = new SampleToChunk (p, size);
					sampleToChunk.Read (reader);
					break;
				case BoxType.stco:
				case BoxType.co64:
					// Both box types share ChunkOffset, which keeps the type so Write reproduces
					// the same entry width.
					chunkOffset = new ChunkOffset (p, size, type);
					chunkOffset.Read (reader);
					break;
				default:
					SkipBox.Skip (p, size, type, reader);
					break;
				}
			}
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			if (description != null)
				description.Write (writer);
			if (timeToSample != null)
				timeToSample.Write (writer);
			if (compositionOffset != null)
				compositionOffset.Write (writer);
			if (sampleSize != null)
				sampleSize.Write (writer);
			if (sampleToChunk != null)
				sampleToChunk.Write (writer);
			if (chunkOffset != null)
				chunkOffset.Write (writer);
		}
		
		private FourCharacterCode media;
		private SampleDescriptionList description;
		private TimeToSample timeToSample;
		private CompositionOffset compositionOffset;
		private SampleSize sampleSize;
		private SampleToChunk sampleToChunk;
		private ChunkOffset chunkOffset;
	}
}
