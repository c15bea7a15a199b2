/*
 * Reads and writes the 'tkhd' box: timestamps, track identifier, duration, layer, group, volume, a
 * matrix and a fixed-point width and height. The version depends on duration alone. A duration
 * above uint.MaxValue needs version 1, with 64-bit times and duration. GetSize and Write use the
 * same test, so the size they report matches the bytes written. Read discards the reserved fields
 * and the matrix, and Write always writes its own fixed matrix.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	public class TrackHeader : FullBox
	{
		/// <summary>
		/// Flags 0xf set Enabled together with all usage bits.
		/// </summary>
		public TrackHeader (uint identifier) : base (BoxType.tkhd, 0, 0xf)
		{
			DateTime start = new DateTime (1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Seconds elapsed since the epoch built on the line above, computed by dividing the
			// difference in ticks.
			creation = (DateTime.Now.Ticks - start.Ticks) / TimeSpan.TicksPerSecond;
			modification = creation;
			this.identifier = identifier;
			duration = 0;
			layer = 0;
			group = 0;
			volume = 0;
			width = 0;
			height = 0;
		}
		
		/// <summary>
		/// Fields stay at their default values until Read fills them.
		/// </summary>
		public TrackHeader (long position, uint size) : base (position, size, BoxType.tkhd)
		{
		}
		
		public bool Enabled {
			get {
				return (Flags & 0x1) != 0;
			}
			set {
				if (value)
					Flags |= 0x1;
				else
					Flags &= 0xfffffe;
			}
		}
		
		public uint Usage {
			get {
				// Usage occupies flag bits 1 to 3.
				return Flags & 0xe;
			}
			set {
				Flags &= 0xfffff1;
				Flags |= (value & 0xe);
			}
		}
		
		public int Width {
			get {
				// Width and height are stored as 16.16 fixed point. For example, 640 is stored as
				// 0x02800000, and the getter drops the fraction.
				return width >> 16;
			}
			set {
				width = value << 16;
			}
		}
		
		public int Height {
			get {
				return height >> 16;
			}
			set {
				height = value << 16;
			}
		}
		
		public uint Identifier {
			get {
				return identifier;
			}
		}
		
		public short Volume {
			get {
				return volume;
			}
			set {
				volume = value;
			}
		}
		
		public long Duration {
			get {
				return duration;
			}
			set {
				duration = value;
			}
		}
		
		public void AddMedia (long duration)
		{
			this.duration += duration;
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			// Version 0 uses five 32-bit fields, 20 bytes in total. Version 1 uses 8 + 8 + 4 + 4 +
			// 8 = 32 bytes.
			if (duration <= uint.MaxValue) {
				size += sizeof(uint);
				size += sizeof(uint);
				size += sizeof(uint);
				size += sizeof(uint);
				size += sizeof(uint);
			}
			if (duration > uint.MaxValue) {
				size += sizeof(ulong);
				size += sizeof(ulong);
				size += sizeof(uint);
				size += sizeof(uint);
				size += sizeof(ulong);
			}
			// The fixed tail is 60 bytes: 8 reserved, layer, group, volume, 2 reserved, a 36-byte
			// matrix, then width and height.
			size += sizeof(ulong);
			size += sizeof(ushort);
			size += sizeof(ushort);
			size += sizeof(short);
			size += sizeof(ushort);
			size += 9 * sizeof(int);
			size += sizeof(int);
			size += sizeof(int);
			return size;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			switch (Version) {
			case 0:
				creation = reader.ReadUInt32 ();
				modification = reader.ReadUInt32 ();
				identifier = reader.ReadUInt32 ();
				reader.ReadInt32 ();
				duration = reader.ReadUInt32 ();
				break;
			case 1:
				creation = reader.ReadInt64 ();
				modification = reader.ReadInt64 ();
				identifier = reader.ReadUInt32 ();
				reader.ReadInt32 ();
				duration = reader.ReadInt64 ();
				break;
			default:
				throw new NotSupportedException ();
			}
			reader.ReadBytes (8);
			layer = reader.ReadInt16 ();
			group = reader.ReadInt16 ();
			volume = reader.ReadInt16 ();
			reader.ReadInt16 ();
			reader.ReadBytes (36);
			width = reader.ReadInt32 ();
			height = reader.ReadInt32 ();
		}
		
		public override void Write (BinaryWriter writer)
		{
			// The version is set before base.Write so the header carries it.
			Version = (byte) (duration > uint.MaxValue ? 1 : 0);
			base.Write (writer);
			switch (Version) {
			case 0:
				writer.Write ((uint) creation);
				writer.Write ((uint) modification);
				writer.Write (identifier);
				writer.Write ((uint) 0);
				writer.Write ((uint) duration);
				break;
			case 1:
				writer.Write (creation);
				writer.Write (modification);
				writer.Write (identifier);
				writer.Write ((uint) 0);
				writer.Write (duration);
				break;
			default:
				throw new NotSupportedException ();
			}
			writer.Write (0U);
			writer.Write (0U);
			writer.Write (layer);
			writer.Write (group);
			writer.Write (volume);
			writer.Write ((ushort) 0);
			// The nine matrix values have 0x00010000, 0x00010000 and 0x40000000 on the diagonal
			// and zeros elsewhere.
			writer.Write (0x00010000);
			writer.Write (0);
			writer.Write (0);
			writer.Write (0);
			writer.Write (0x00010000);
			writer.Write (0);
			writer.Write (0);
			writer.Write (0);
			writer.Write (0x40000000);
			writer.Write (width);
			writer.Write (height);
		}
		
		private long creation;
		private long modification;
		private uint identifier;
		private long duration;
		private short layer;
		private short group;
		private short volume;
		private int width;
		private int height;
	}
}
