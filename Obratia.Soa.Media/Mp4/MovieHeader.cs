/*
 * Models an mvhd box: creation and modification times, time scale, duration, rate, volume and the
 * next track identifier. As with MediaHeader, Write picks version 1 only when the duration exceeds
 * UInt32.MaxValue, and GetSize uses the same test. Reserved, matrix and trailing fields are
 * skipped on read and always written as fixed values, so only rate, volume and the next identifier
 * survive a read and write.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	public class MovieHeader : FullBox
	{
		private long creation;
		private long modification;
		private uint scale;
		private long duration;
		private int rate;
		private short volume;
		private uint next;

		public MovieHeader ( uint scale )
			: base ( BoxType.mvhd, 0, 0 )
		{
			// Times are whole seconds since the start of 1904 UTC, the epoch MP4 and QuickTime use
			// for these fields.
			System.DateTime epoch = new System.DateTime ( 1904, 1, 1, 0, 0, 0, System.DateTimeKind.Utc );
			long interval = ( System.DateTime.UtcNow.Ticks - epoch.Ticks ) / System.TimeSpan.TicksPerSecond;

			this.creation = interval;
			this.modification = interval;
			this.scale = scale;
			this.duration = 0;
			// 0x10000 is 1.0 in 16.16 fixed point and 0x100 is 1.0 in 8.8, and track identifiers
			// start at 1.
			this.rate = 0x10000;
			this.volume = 0x100;
			this.next = 1;
		}

		public MovieHeader ( long position, uint size )
			: base ( position, size, BoxType.mvhd )
		{
		}

		public uint TimeScale
		{
			get { return scale; }
		}

		public long Duration
		{
			get { return duration; }
			set { duration = value; }
		}

        public uint GetNextTrackIdentifier ( )
        {
            // Returns the current value and then increments it: the first call on a new header
            // gives 1 and the next gives 2.
            return next++;
        }

		internal protected override uint GetSize ( )
		{
			uint size = base.GetSize ( );

			if ( duration <= UInt32.MaxValue )
			{
				size += 4;
				size += 4;
				size += 4;
				size += 4;
			}

			if ( duration > UInt32.MaxValue )
			{
				size += 8;
				size += 8;
				size += 4;
				size += 8;
			}

			// The fixed tail adds up to 80 bytes, so the body after the FullBox header is 96 bytes
			// for version 0 and 108 for version 1.
			size += 4;	// rate
			size += 2;	// volume
			size += 2;	// reserved
			size += 8;	// reserved
			size += 9 * 4;	// matrix
			size += 6 * 4;	// quicktime
			size += 4;	// next

			return size;
		}

		public override void Read ( BinaryReader reader )
		{
			base.Read ( reader );

			switch ( Version )
			{
				case 0x0:

					creation = reader.ReadUInt32 ( );
					modification = reader.ReadUInt32 ( );
					scale = reader.ReadUInt32 ( );
					duration = reader.ReadUInt32 ( );

					break;

				case 0x1:

					creation = reader.ReadInt64 ( );
					modification = reader.ReadInt64 ( );
					scale = reader.ReadUInt32 ( );
					duration = reader.ReadInt64 ( );

					break;

				default:
					throw new NotSupportedException ( );
			}

			rate = reader.ReadInt32 ( );
			volume = reader.ReadInt16 ( );

            // reserved
            reader.ReadInt16();
            reader.ReadBytes(8);

            // matrix
            reader.ReadBytes(9 * 4);

			// quicktime
			reader.ReadBytes ( 6 * 4 );

            // next
			next = reader.ReadUInt32 ( );
		}

		public override void Write ( BinaryWriter writer )
		{
			Version = ( byte ) ( ( ( duration > UInt32.MaxValue ) ? 0x1 : 0x0 ) );

			base.Write ( writer );

			switch ( Version )
			{
				case 0x0:

					writer.Write ( ( uint ) creation );
					writer.Write ( ( uint ) modification );
					writer.Write ( scale );
					writer.Write ( ( uint ) duration );

					break;

				case 0x1:

					writer.Write ( creation );
					writer.Write ( modification );
					writer.Write ( scale );
					writer.Write ( duration );

					break;

				default:
					throw new NotSupportedException ( );
			}

			writer.Write ( rate );
			writer.Write ( volume );
			// Two plus eight reserved bytes, matching the short and 8-byte skip in Read.
			writer.Write ( ( short ) 0 );	// reserved
			writer.Write ( ( int ) 0 );		// reserved
			writer.Write ( ( int ) 0 );		// reserved

			// transform matrix
			writer.Write ( ( int ) 0x00010000 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0x00010000 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			// 0x40000000 is 1.0 in 2.30 fixed point, completing the identity matrix with the two
			// 16.16 entries above.
			writer.Write ( ( int ) 0x40000000 );

			// quicktime
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );
			writer.Write ( ( int ) 0 );

            writer.Write(next);
		}
	}
}
