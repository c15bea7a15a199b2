/*
 * Models an mehd box holding one duration, stored in 32 bits for version 0 and 64 bits for version
 * 1. Write follows the current Version rather than choosing one from the duration, and the
 * parameterless constructor leaves the version at 0.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class MovieExtendsHeader : FullBox
	{
		private long duration;

		public MovieExtendsHeader ( )
			: base ( BoxType.mehd, 0, 0 )
		{
		}

		public MovieExtendsHeader ( long position, uint size )
			: base ( position, size, BoxType.mehd )
		{
		}

		public long Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		internal protected override uint GetSize ( )
		{
			uint size = base.GetSize ( );

			// A version other than 0 or 1 adds no bytes here, while Read and Write throw
			// NotSupportedException for it.
			if ( Version == 0x0 )
			{
				size += 4;
			}

			if ( Version == 0x1 )
			{
				size += 8;
			}

			return size;
		}

		public override void Read ( BinaryReader reader )
		{
			base.Read ( reader );

			switch ( Version )
			{
				case 0x0:

					duration = reader.ReadUInt32 ( );
					break;

				case 0x1:

					duration = reader.ReadInt64 ( );
					break;

				default:

					throw new NotSupportedException ( );
			}

			Trace.WriteLineIf ( Namespace.TraceVerbose,
				String.Format ( "duration: {0}", duration ),
				"MovieExtendsHeader.Read" );
		}

		public override void Write ( BinaryWriter writer )
		{
			base.Write ( writer );

			switch ( Version )
			{
				case 0x0:
					// Version 0 keeps only the low 32 bits of the duration.
					writer.Write ( ( uint ) duration );
					break;

				case 0x1:
					writer.Write ( duration );
					break;

				default:
					throw new NotSupportedException ( );
			}
		}
	}
}
