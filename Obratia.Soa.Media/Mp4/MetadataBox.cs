/*
 * Models a meta box in the keys-and-items form. Metadata holds a handler with subtype "mdta", a
 * MetadataKeyList of named keys, and a MetadataItemList whose items each wrap one data box
 * (MetadataValue). AddItem appends a key and an item together, so both lists grow in step.
 * GetStringItem finds a key's index by name and reads the item at the same list index. Reading
 * walks children up to each box's end like the other containers, and writing emits handler, keys,
 * then items.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mp4
{
    /// <summary>
    /// A key entry: a box whose whole body is the key's raw bytes, usually an ASCII name set
    /// through SetName.
    /// </summary>
    public class MetadataKey : Box
    {
        byte [ ] buffer;

        public MetadataKey ( BoxType type )
            : base ( type )
        {
            this.buffer = null;
        }

        public MetadataKey ( long position, uint size, BoxType type )
            : base ( position, size, type )
        {
            this.buffer = null;
        }

        public byte [ ] Key
        {
            get { return this.buffer; }
        }

        public void SetName ( string name )
        {
            this.buffer = Encoding.ASCII.GetBytes ( name );
        }

        public string GetName ( )
        {
            // Decodes the raw bytes as ASCII, and throws ArgumentNullException if no bytes were
            // set or read.
            return Encoding.ASCII.GetString ( this.buffer );
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( this.buffer != null )
            {
                size += ( uint ) this.buffer.Length;
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            // Every byte up to the box end is the key. A negative remainder, meaning the stream is
            // already past the end, or one too large for ReadBytes' int count throws
            // InvalidDataException.
            long remaining = GetNextPosition ( ) - reader.BaseStream.Position;
            if ( remaining < 0 || remaining > int.MaxValue )
            {
                throw new InvalidDataException ( );
            }

            this.buffer = reader.ReadBytes ( ( int ) remaining );
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            if ( this.buffer != null )
            {
                writer.Write ( this.buffer );
            }
        }
    }

    /// <summary>
    /// keys box: a 32-bit entry count followed by key boxes.
    /// </summary>
    public class MetadataKeyList : FullBox
    {
        List <MetadataKey> keys;

        public MetadataKeyList ( )
            : base ( BoxType.keys, 0, 0 )
        {
            this.keys = new List <MetadataKey> ( );
        }

        public MetadataKeyList ( long position, uint size )
            : base ( position, size, BoxType.keys )
        {
            this.keys = new List <MetadataKey> ( );
        }

        public int Count
        {
            get { return this.keys.Count; }
        }

        public void Add ( MetadataKey key )
        {
            this.keys.Add ( key );
        }

        /// <summary>
        /// Returns the zero-based index of the first key whose decoded name equals name exactly
        /// (ordinal, case-sensitive), or -1 when none does.
        /// </summary>
        public int Find ( string name )
        {
            // Match the full reverse-dns form like "com.apple.quicktime.location.ISO6709"
            int index = this.keys.FindIndex(new System.Predicate<MetadataKey>(
                delegate (MetadataKey p)
                {
                    return name == p.GetName();
                }
                ));

            return index;
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );
            // Four bytes for the entry count that Write puts first.
            size += 4;

            foreach ( MetadataKey key in this.keys )
            {
                size += key.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            uint count = reader.ReadUInt32 ( );
            long body = this.GetNextPosition ( );

            // Stops after count keys or at the box end, whichever comes first, so a count larger
            // than the entries present does not read past this box.
            for ( uint index = 0; index < count && reader.BaseStream.Position < body; ++index )
            {
                long position = reader.BaseStream.Position;

                uint size = reader.ReadUInt32 ( );
                BoxType type = ( BoxType ) FourCharacterCode.ToUInt32 ( reader.ReadBytes ( 4 ) );

                MetadataKey key = new MetadataKey ( position, size, type );
                key.Read ( reader );

                this.keys.Add ( key );
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            // The count is written as a 32-bit int, matching the four bytes in GetSize.
            writer.Write ( this.keys.Count );

            foreach ( MetadataKey key in this.keys )
            {
                key.Write ( writer );
            }
        }
    }

    /// <summary>
    /// data box made of a 32-bit data type, a 32-bit locale and the payload bytes.
    /// </summary>
    public class MetadataValue : Box
    {
        MetadataDataType type;
        uint locale;
        byte [ ] buffer;

        public MetadataValue ( )
            : base ( BoxType.data )
        {
            this.buffer = null;
            this.locale = 0;
        }

        /// <summary>
        /// The type argument is ignored, and the box type is always data.
        /// </summary>
        public MetadataValue ( long position, uint size, BoxType type )
            : base ( position, size, BoxType.data )
        {
            this.buffer = null;
        }

        public MetadataDataType DataType
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public byte [ ] Data
        {
            get { return this.buffer; }
            set { this.buffer = value; }
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            size += 4;  // type
            size += 4;  // locale

            if ( this.buffer != null )
            {
                size += ( uint ) this.buffer.Length;
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            this.type = ( MetadataDataType ) reader.ReadUInt32 ( );
            this.locale = reader.ReadUInt32 ( );

            // The payload is every byte left before the box end. If none are left the buffer stays
            // null, and GetSize then counts only the eight type and locale bytes.
            long length = GetNextPosition ( ) - reader.BaseStream.Position;
            if ( length > int.MaxValue )
            {
                throw new InvalidDataException ( );
            }

            if ( length > 0 )
            {
                this.buffer = reader.ReadBytes ( ( int ) length );
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            writer.Write ( ( uint ) this.type );
            writer.Write ( this.locale );

            if ( this.buffer != null )
            {
                writer.Write ( this.buffer );
            }
        }
    }

    /// <summary>
    /// An item box whose only content is one data box.
    /// </summary>
    public class MetadataItem : Box
    {
        MetadataValue value;

        public MetadataItem ( BoxType type )
            : base ( type )
        {
            this.value = new MetadataValue ( );
        }

        public MetadataItem ( long position, uint size, BoxType type )
            : base ( position, size, type )
        {
            this.value = null;
        }

        public MetadataValue Value
        {
            get { return this.value; }
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( this.value != null )
            {
                size += this.value.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            // Reads exactly one child and requires it to be a data box. Any other child type
            // throws InvalidDataException.
            long position = reader.BaseStream.Position;
            uint size = reader.ReadUInt32 ( );
            BoxType type = ( BoxType ) FourCharacterCode.ReadUInt32 ( reader );
            switch ( type )
            {
                case BoxType.data:

                    this.value = new MetadataValue ( position, size, type );
                    this.value.Read ( reader );
                    break;

                default:

                    throw new InvalidDataException ( );
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            if ( value != null )
            {
                value.Write ( writer );
            }
        }
    }

    /// <summary>
    /// ilst box holding items in stream order.
    /// </summary>
    public class MetadataItemList : Box
    {
        List <MetadataItem> items;

        public MetadataItemList ( )
            : base ( BoxType.ilst )
        {
            this.items = new List <MetadataItem> ( );
        }

        public MetadataItemList ( long position, uint size )
            : base ( position, size, BoxType.ilst )
        {
            this.items = new List <MetadataItem> ( );
        }

        public void Add ( MetadataItem item )
        {
            this.items.Add ( item );
        }

        public MetadataItem GetItem ( int index )
        {
            // Throws ArgumentOutOfRangeException for an index outside the list.
            return this.items [ index ];
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            foreach ( MetadataItem item in this.items )
            {
                size += item.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            long body = this.GetNextPosition ( );
            long position = reader.BaseStream.Position;

            while ( position < body )
            {
                uint size = reader.ReadUInt32 ( );
                BoxType type = ( BoxType ) FourCharacterCode.ReadUInt32 ( reader );

                switch ( type )
                {
                    // skip boxes are passed over, and every other child type becomes an item that
                    // keeps the box type it was read with.
                    case BoxType.skip:

                        SkipBox.Skip ( position, size, type, reader );
                        break;

                    default:

                        MetadataItem item = new MetadataItem ( position, size, type );
                        item.Read ( reader );

                        this.items.Add ( item );
                        break;
                }

                position = reader.BaseStream.Position;
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            foreach ( MetadataItem item in items )
            {
                item.Write ( writer );
            }
        }
    }

    public class Metadata : Box
    {
        HandlerReference handler;
        MetadataKeyList keys;
        MetadataItemList items;

        public Metadata ( )
            : base ( BoxType.meta )
        {
            // The handler has a zero type code and subtype "mdta".
            this.handler = new HandlerReference ( new FourCharacterCode ( 0 ), new FourCharacterCode ( "mdta" ), null );
            this.keys = new MetadataKeyList ( );
            this.items = new MetadataItemList ( );
        }

        public Metadata ( long position, uint size )
            : base ( position, size, BoxType.meta )
        {
            this.handler = null;
            this.keys = null;
            this.items = null;
        }

        /// <summary>
        /// Requires keys and items to be non-null, which holds after the parameterless constructor.
        /// The item's box type is the key count after adding, so the first item gets type 1 and the
        /// second type 2, while key i (zero-based) pairs with item i.
        /// </summary>
        public void AddItem ( string name, MetadataDataType type, byte [ ] data )
        {
            MetadataKey key = new MetadataKey ( BoxType.mdta );
            key.SetName ( name );
            this.keys.Add ( key );

            BoxType boxtype = ( BoxType ) ( uint ) this.keys.Count;

            MetadataItem item = new MetadataItem ( boxtype );
            item.Value.DataType = type;
            item.Value.Data = data;

            this.items.Add ( item );
        }

        /// <summary>
        /// Returns "" when no key matches and the ASCII text when the matched item holds
        /// MacEncodedText. It returns null when the data type differs or when any exception occurs,
        /// such as fewer items than keys or a missing list.
        /// </summary>
        public string GetStringItem ( string name )
        {
            try
            {
                // find index of key matching this item
                int index = this.keys.Find ( name );

                // if key index not found, return empty
                if ( index == -1 )
                {
                    return "";
                }

                // return data in item
                MetadataItem item = this.items.GetItem ( index );
                // Items are matched to keys by list position, not by the item's box type, so this
                // relies on the item list being in key order.
                if ( item.Value.DataType == MetadataDataType.MacEncodedText )
                {
                    return Encoding.ASCII.GetString ( item.Value.Data );
                }
            }
            catch ( Exception ) { }

            return null;
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( this.handler != null )
            {
                size += this.handler.GetSize ( );
            }

            if ( this.keys != null )
            {
                size += this.keys.GetSize ( );
            }

            if ( this.items != null )
            {
                size += this.items.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            long body = this.GetNextPosition ( );
            long position = reader.BaseStream.Position;
            
            while ( position < body )
            {
                uint size = reader.ReadUInt32 ( );
                BoxType type = ( BoxType ) FourCharacterCode.ReadUInt32 ( reader );

                switch ( type )
                {
                    case BoxType.hdlr:

                        this.handler = new HandlerReference ( position, size );
                        this.handler.Read ( reader );
                        break;

                    case BoxType.keys:

                        this.keys = new MetadataKeyList ( position, size );
                        this.keys.Read ( reader );
                        break;

                    case BoxType.ilst:

                        this.items = new MetadataItemList ( position, size );
                        this.items.Read ( reader );
                        break;

                    default:

                        SkipBox.Skip ( position, size, type, reader );
                        break;
                }

                position = reader.BaseStream.Position;
            }
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            // Written in the order handler, keys, items, which is the order GetSize sums them in.
            if ( this.handler != null )
            {
                this.handler.Write ( writer );
            }

            if ( this.keys != null )
            {
                this.keys.Write ( writer );
            }

            if ( this.items != null )
            {
                this.items.Write ( writer );
            }
        }
    }
}
