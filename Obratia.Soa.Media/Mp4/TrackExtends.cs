/*
 * Models a trex box of five 32-bit per-track defaults: track id, sample description index,
 * duration, size and flags. They are read and written in the same order after the FullBox header,
 * 20 bytes in all, and the parameterless constructor leaves every field zero.
 */
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	public class TrackExtends : FullBox
	{
		private uint identifier;
		private uint description;
		private uint duration;
		private uint size;
		/// <summary>
		/// Default sample flags, separate from the FullBox flags passed to the base constructor.
		/// </summary>
		private uint flags;

		public TrackExtends ( )
			: base ( BoxType.trex, 0, 0 )
		{
		}

		public TrackExtends ( long position, uint size )
			: base ( position, size, BoxType.trex )
		{
		}

		internal protected override uint GetSize ( )
		{
			uint size = base.GetSize ( );

			size += 4;	// track identifier
			size += 4;	// sample description
			size += 4;	// duration
			size += 4;	// size
			size += 4;	// flags

			return size;
		}

		public override void Read ( BinaryReader reader )
		{
			base.Read ( reader );

			identifier = reader.ReadUInt32 ( );
			description = reader.ReadUInt32 ( );
			duration = reader.ReadUInt32 ( );
			size = reader.ReadUInt32 ( );
			flags = reader.ReadUInt32 ( );
		}

		public override void Write ( BinaryWriter writer )
		{
			base.Write ( writer );

			writer.Write ( identifier );
			writer.Write ( description );
			writer.Write ( duration );
			writer.Write ( size );
			writer.Write ( flags );
		}
	}
}
