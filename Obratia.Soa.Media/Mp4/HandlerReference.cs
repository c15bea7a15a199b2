/*
 * Models an hdlr box holding two four-character codes and an optional ASCII name, and keeps its
 * computed size, parsed layout and written layout in step. Read takes the two codes, skips twelve
 * reserved bytes and treats every remaining byte up to the box end as the name. Write emits the
 * two codes, three zero ints, the name bytes and a closing zero byte.
 */
using System.Text;
using System.IO;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
    public class HandlerReference : FullBox
    {
        private FourCharacterCode type;
        private FourCharacterCode subtype;
        private string name;

        public HandlerReference ( FourCharacterCode type, FourCharacterCode subtype, string name )
            : base ( BoxType.hdlr, 0, 0 )
        {
            this.type = type;
            this.subtype = subtype;
            this.name = name;
        }

        public HandlerReference ( long position, uint size )
            : base ( position, size, BoxType.hdlr )
        {
        }

        /// <summary>
        /// Returns the second code, not the first. Media passes its media type in this position, so
        /// this is what Media.MediaType reports.
        /// </summary>
        public FourCharacterCode HandlerType
        {
            get { return subtype; }
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            // Counts type, subtype and three reserved ints at four bytes each, plus one
            // terminating byte. A null name therefore gives 21 bytes beyond the base header, which
            // matches Write.
            size += 4;
            size += 4;
            size += 4;
            size += 4;
            size += 4;
            size += 1;

            if ( this.name != null )
            {
                size += ( uint ) Encoding.ASCII.GetByteCount ( this.name );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            this.type = new FourCharacterCode ( );
            this.type.Read ( reader );

            this.subtype = new FourCharacterCode ( );
            this.subtype.Read ( reader );

            Trace.WriteLineIf ( Namespace.TraceVerbose,
                string.Format ( "subtype: {0}\n", this.subtype ),
                "HandlerReference.Read" );

            reader.ReadBytes ( 4 );     // reserved

            reader.ReadBytes ( 8 );     // reserved

            long next = this.GetNextPosition ( );

            // The name is whatever lies between here and the box end: a box ending 10 bytes past
            // this point yields a 10-byte name. ReadBytes takes an int count, hence the limit
            // check, and a zero or negative length leaves the name unchanged.
            long length = next - reader.BaseStream.Position;

            if ( length > int.MaxValue )
            {
                throw new InvalidDataException ( );
            }

            if ( length > 0 )
            {
                this.name = Encoding.ASCII.GetString ( reader.ReadBytes ( ( int ) length ) );
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            this.type.Write ( writer );
            this.subtype.Write ( writer );

            writer.Write ( ( int ) 0 ); // reserved
            writer.Write ( ( int ) 0 ); // reserved
            writer.Write ( ( int ) 0 ); // reserved

            if ( this.name != null )
            {
                writer.Write ( Encoding.ASCII.GetBytes ( this.name ) );
            }

            // This zero byte is written even when name is null, which is what the extra byte in
            // GetSize covers.
            writer.Write ( ( byte ) 0 );
        }
    }
}
