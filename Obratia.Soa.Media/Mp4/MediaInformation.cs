/*
 * Models the media part of a track. Media (mdia) holds an mdhd header with time scale and
 * duration, a handler whose subtype names the media type, and a MediaInformation (minf), which in
 * turn holds a media-type header, an optional handler, data information and a sample table.
 * Creation constructors build children for writing, while the position/size constructors leave
 * them null for Read to fill by walking child boxes up to the parent's end and skipping unknown
 * ones. GetSize and Write visit the non-null children in the same order, so the declared sizes
 * match the bytes written. Most sample queries on Media pass through MediaInformation to
 * SampleTable.
 */
using System;
using System.IO;

using Obratia.Soa.Media.Mp4.Apple;

namespace Obratia.Soa.Media.Mp4
{
    /// <summary>
    /// vmhd box, created with flags set to 1. Its eight body bytes are discarded by Read and
    /// written as zeros by Write.
    /// </summary>
    public class VideoMediaHeader : FullBox
    {
        public VideoMediaHeader ( )
            : base ( BoxType.vmhd, 0, 1 )
        {
        }

        public VideoMediaHeader ( long position, uint size )
            : base ( position, size, BoxType.vmhd )
        {
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            size += 2; // reserved (graphics mode)
            size += 6; // reserved (opcolor)

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            reader.ReadInt16 ( );   // graphics mode
            reader.ReadInt16 ( );   // opcolor, 0
            reader.ReadInt16 ( );
            reader.ReadInt16 ( );
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            writer.Write ( ( short ) 0 );   // graphics mode
            writer.Write ( ( short ) 0 );   // opcolor
            writer.Write ( ( short ) 0 );
            writer.Write ( ( short ) 0 );
        }
    }
    
    /// <summary>
    /// smhd box with four body bytes. Balance and the reserved field are skipped on read and
    /// written as zero.
    /// </summary>
    public class SoundMediaHeader : FullBox
    {
        public SoundMediaHeader ( )
            : base ( BoxType.smhd, 0, 0 )
        {
        }

        public SoundMediaHeader ( long position, uint size )
            : base ( position, size, BoxType.smhd )
        {
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            size += 2; // reserved (balance)
            size += 2; // reserved

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            reader.ReadInt16 ( );   // balance
            reader.ReadInt16 ( );   // reserved
        }

        public override void Write ( BinaryWriter writer )
        {
            base.Write ( writer );

            writer.Write ( ( short ) 0 );   // balance
            writer.Write ( ( short ) 0 );   // reserved
        }
    }
	
	/// <summary>
	/// nmhd box with no body fields beyond the version and flags handled by FullBox.
	/// </summary>
	public class NullMediaHeader : FullBox
	{
        public NullMediaHeader ( byte version, uint flags )
            : base ( BoxType.nmhd, version, flags )
        {
        }

		public NullMediaHeader ( long position, uint size )
			: base ( position, size, BoxType.nmhd )
		{
		}
	}
    
    /// <summary>
    /// mdhd box carrying the media time scale and duration. The width of its time fields depends on
    /// the duration.
    /// </summary>
    public class MediaHeader : FullBox
    {
        private long creation;
        private long modification;
        private uint scale;
        private long duration;
        private short language;

        public MediaHeader ( uint scale )
            : base ( BoxType.mdhd, 0, 0 )
        {
            this.scale = scale;
            this.duration = 0;
            this.language = 0;
        }

        public MediaHeader ( long position, uint size )
            : base ( position, size, BoxType.mdhd )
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

        /// <summary>
        /// Extends the duration by count times the per-sample duration: 30 samples of 1001 ticks
        /// add 30030.
        /// </summary>
        public void AddSamples ( uint count, uint duration )
        {
            this.duration += count * duration;
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            // Version 0 layout has creation, modification, scale and duration at four bytes each.
            // The test uses the duration, the same test Write uses to choose the version, so the
            // size matches what Write emits. For example, a duration of 5,000,000,000 exceeds
            // UInt32.MaxValue and takes the 8+8+4+8 branch.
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

            // Language and quality, two bytes each.
            size += 2;
            size += 2;

            return size;
        }
                
        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            // Version comes from the FullBox header read by base.Read. Version 0 widens 32-bit
            // unsigned values into the long fields, version 1 reads them as 64-bit, and any other
            // version throws NotSupportedException.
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

            language = reader.ReadInt16 ( );    // language, 0
            // Quality is discarded, and Write always puts zero here.
            reader.ReadInt16 ( );               // quality, 0
        }

        public override void Write ( BinaryWriter writer )
        {
            // The version is picked from the duration before base.Write runs, so the FullBox
            // header and the field layout below agree. A version read from a file is replaced by
            // this choice.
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

            writer.Write ( language );
            writer.Write ( ( short ) 0 );           // quality, 0
        }
    }

    /// <summary>
    /// minf box grouping the media-type header, handler, data information and sample table, and
    /// forwarding sample and data-reference calls to them.
    /// </summary>
    public class MediaInformation : Box
    {
        private FourCharacterCode media;
        private Box header;
        private HandlerReference handler;
        private DataInformation data;
        private SampleTable sample;

        /// <summary>
        /// Picks the media header from the media type: video gets vmhd, sound gets smhd, and time
        /// code and closed caption get gmhd. Any other type leaves header null, so it is left out
        /// of GetSize and Write. The handler starts null, while data information and the sample
        /// table are created empty.
        /// </summary>
        public MediaInformation ( FourCharacterCode media )
            : base ( BoxType.minf )
        {
            this.media = media;
            this.header = null;
            if ( this.media == Media.VideoMediaType )
            {
                this.header = new VideoMediaHeader ( );
            }
            if ( this.media == Media.SoundMediaType )
            {
                this.header = new SoundMediaHeader ( );
            }
            if ( this.media == Media.TimeCodeMediaType )
            {
                this.header = new GenericMediaHeader ( );
            }
            if ( this.media == Media.ClosedCaptionMediaType )
            {
                this.header = new GenericMediaHeader ( );
            }
            this.handler = null;
            this.data = new DataInformation ( );
            this.sample = new SampleTable ( this.media );
        }

        /// <summary>
        /// Read-path constructor: all children stay null until Read fills them. Media is kept so
        /// the sample table built in Read knows the media type.
        /// </summary>
        public MediaInformation ( FourCharacterCode media, long position, uint size )
            : base ( position, size, BoxType.minf )
        {
            this.media = media;
            this.header = null;
            this.handler = null;
            this.data = null;
            this.sample = null;
        }

        public DataInformation DataInformation
        {
            get { return data; }
        }

        public SampleTable SampleTable
        {
            get { return sample; }
        }

        public HandlerReference Handler
        {
            get { return handler; }
            set { handler = value; }
        }

        /// <summary>
        /// Valid only when the header is a GenericMediaHeader, meaning time code or closed caption
        /// media, or a gmhd read from the stream. Otherwise both accessors throw
        /// InvalidOperationException.
        /// </summary>
        public GenericMediaInfo GenericMediaInfo
        {
            get
            {
                GenericMediaHeader header = this.header as GenericMediaHeader;
                if ( header == null )
                {
                    throw new InvalidOperationException ( );
                }

                return header.GenericMediaInfo;
            }

            set
            {
                GenericMediaHeader header = this.header as GenericMediaHeader;
                if ( header == null )
                {
                    throw new InvalidOperationException ( );
                }

                header.GenericMediaInfo = value;
            }
        }

        /// <summary>
        /// Same rule as GenericMediaInfo: both accessors throw InvalidOperationException unless the
        /// header is a GenericMediaHeader.
        /// </summary>
        public TimeCodeMediaInfo TimeCodeMediaInfo
        {
            get
            {
                GenericMediaHeader header = this.header as GenericMediaHeader;
                if ( header == null )
                {
                    throw new InvalidOperationException ( );
                }

                return header.TimeCodeMediaInfo;
            }

            set
            {
                GenericMediaHeader header = this.header as GenericMediaHeader;
                if ( header == null )
                {
                    throw new InvalidOperationException ( );
                }

                header.TimeCodeMediaInfo = value;
            }
        }

        /// <summary>
        /// These members forward to the data information or the sample table. On a read-path
        /// instance whose stream had no dinf or stbl child, that field is null and the call throws
        /// NullReferenceException.
        /// </summary>
        public int DataReferenceCount
        {
            get { return data.DataReferenceCount; }
        }

        public DataReference GetDataReference ( int index )
        {
            return data.GetDataReference ( index );
        }

        public void AddDataReference ( DataReference item )
        {
            data.AddDataReference ( item );
        }

        /// <summary>
        /// Both Trim overloads pass the duration on to SampleTable.Trim; Media.Duration uses this
        /// long one.
        /// </summary>
        public void Trim ( long duration )
        {
            sample.Trim ( duration );
        }

        public long SampleCount
        {
            get { return sample.SampleCount; }
        }

        public int SampleDescriptionCount
        {
            get { return sample.SampleDescriptionCount; }
        }

        public SampleDescription GetSampleDescription ( int index )
        {
            return sample.GetSampleDescription ( index );
        }

        public void AddSampleDescription ( SampleDescription item )
        {
            sample.AddSampleDescription ( item );
        }

        public uint GetSampleDuration ( long index )
        {
            return sample.GetSampleDuration ( index );
        }

        public long GetSampleOffset ( long index )
        {
            return sample.GetSampleOffset ( index );
        }

        public uint GetSampleSize ( long index )
        {
            return sample.GetSampleSize ( index );
        }

        public int GetSampleDescriptionIndex ( long sample )
        {
            return this.sample.GetSampleDescriptionIndex ( sample );
        }

        public long GetSampleForTime ( long time )
        {
            return sample.GetSampleForTime ( time );
        }

        public long GetNextDiscontiguousSample ( long sample )
        {
            return this.sample.GetNextDiscontiguousSample ( sample );
        }

        public void AddSampleReferences ( uint count, long offset, uint size, uint duration, int description )
        {
            sample.AddSampleReferences ( count, offset, size, duration, description );
        }

        public void Trim ( uint duration )
        {
            sample.Trim ( duration );
        }

        /// <summary>
        /// Sums only the children that exist, in the same order Write emits them, so the size
        /// written by base.Write matches the bytes that follow.
        /// </summary>
        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( header != null )
            {
                size += header.GetSize ( );
            }

            if ( handler != null )
            {
                size += handler.GetSize ( );
            }

            if ( data != null )
            {
                size += data.GetSize ( );
            }

            if ( sample != null )
            {
                size += sample.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            // The loop runs until the stream reaches this box's end. Each pass reads a child's
            // 32-bit size and type, hands the child its start position so it can find its own end,
            // and resumes wherever the child's Read left the stream.
            long body = this.GetNextPosition ( );
            long position = reader.BaseStream.Position;
            
            while ( position < body )
            {
                uint size = reader.ReadUInt32 ( );
                BoxType type = ( BoxType ) FourCharacterCode.ReadUInt32 ( reader );

                // A repeated child type replaces the earlier instance, and types not listed are
                // skipped with SkipBox.Skip.
                switch ( type )
                {
                    case BoxType.vmhd:

                        this.header = new VideoMediaHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.smhd:

                        this.header = new SoundMediaHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.gmhd:

                        this.header = new GenericMediaHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.nmhd:

                        this.header = new NullMediaHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.hdlr:

                        this.handler = new HandlerReference ( position, size );
                        this.handler.Read ( reader );
                        break;

                    case BoxType.dinf:

                        this.data = new DataInformation ( position, size );
                        this.data.Read ( reader );
                        break;

                    case BoxType.stbl:

                        // The sample table receives the media type given to this object's
                        // constructor.
                        this.sample = new SampleTable ( media, position, size );
                        this.sample.Read ( reader );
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
            // Children are written as media header, handler, dinf and then stbl, the order GetSize
            // sums them in.
            base.Write ( writer );

            if ( header != null )
            {
                header.Write ( writer );
            }

            if ( handler != null )
            {
                handler.Write ( writer );
            }

            if ( data != null )
            {
                data.Write ( writer );
            }

            if ( sample != null )
            {
                sample.Write ( writer );
            }
        }
    }

    /// <summary>
    /// mdia box tying together the mdhd header, a handler whose subtype is the media type, and the
    /// minf box.
    /// </summary>
    public class Media : Box
    {
        /// <summary>
        /// Media type codes that MediaInformation's constructor compares against to choose a media
        /// header.
        /// </summary>
        static public FourCharacterCode VideoMediaType = new FourCharacterCode ( "vide" );
        static public FourCharacterCode SoundMediaType = new FourCharacterCode ( "soun" );
        static public FourCharacterCode TimeCodeMediaType = new FourCharacterCode ( "tmcd" );
        static public FourCharacterCode ClosedCaptionMediaType = new FourCharacterCode ( "clcp" );

        private MediaHeader header;
        private HandlerReference handler;
        private MediaInformation information;

        /// <summary>
        /// Builds a complete tree for writing: a header with the given time scale and zero
        /// duration, a handler with type "mhlr" and subtype set to the media type, and a matching
        /// MediaInformation.
        /// </summary>
        public Media ( FourCharacterCode media, uint scale )
            : base ( BoxType.mdia )
        {
            this.header = new MediaHeader ( scale );
            this.handler = new HandlerReference ( new FourCharacterCode ( "mhlr" ), media, null );
            this.information = new MediaInformation ( media );
        }

        public Media ( long position, uint size )
            : base ( position, size, BoxType.mdia )
        {
            this.header = null;
            this.handler = null;
            this.information = null;
        }

        public FourCharacterCode MediaType
        {
            // Depends on the handler, which on the read path is null until Read has met an hdlr
            // child.
            get { return handler.HandlerType; }
        }

        public uint TimeScale
        {
            get { return header.TimeScale; }
        }

        public long Duration
        {
            get
            {
                return header.Duration;
            }

            set
            {
                // Setting the duration also trims the sample table to it, so the header and the
                // samples stay in step.
                header.Duration = value;
                information.Trim ( value );
            }
        }

        public MediaInformation Information
        {
            get { return information; }
        }

        public int DataReferenceCount
        {
            get { return information.DataReferenceCount; }
        }

        public long SampleCount
        {
            get { return information.SampleCount; }
        }

        public int SampleDescriptionCount
        {
            get { return information.SampleDescriptionCount; }
        }

        public DataReference GetDataReference ( int index )
        {
            return information.GetDataReference ( index );
        }

        public void AddDataReference ( DataReference item )
        {
            information.AddDataReference ( item );
        }

        public SampleDescription GetSampleDescription ( int index )
        {
            return information.GetSampleDescription ( index );
        }

        public void AddSampleDescription ( SampleDescription item )
        {
            information.AddSampleDescription ( item );
        }

        public uint GetSampleDuration ( long index )
        {
            return information.GetSampleDuration ( index );
        }

        public long GetSampleOffset ( long index )
        {
            return information.GetSampleOffset ( index );
        }

        public uint GetSampleSize ( long index )
        {
            return information.GetSampleSize ( index );
        }

        public long GetSampleForTime ( long time )
        {
            return information.GetSampleForTime ( time );
        }

        public int GetSampleDescriptionIndex ( long sample )
        {
            return information.GetSampleDescriptionIndex ( sample );
        }

        public long GetNextDiscontiguousSample ( long sample )
        {
            return information.GetNextDiscontiguousSample ( sample );
        }

        public void AddSampleReferences ( uint count, long offset, uint size, uint duration, int description )
        {
            // Keeps the header duration and the sample table in step: ten samples of 512 ticks
            // raise Duration by 5120 and add ten sample references.
            header.AddSamples ( count, duration );
            information.AddSampleReferences ( count, offset, size, duration, description );
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( header != null )
            {
                size += header.GetSize ( );
            }

            if ( handler != null )
            {
                size += handler.GetSize ( );
            }

            if ( information != null )
            {
                size += information.GetSize ( );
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
                    case BoxType.mdhd:

                        this.header = new MediaHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.hdlr:

                        this.handler = new HandlerReference ( position, size );
                        this.handler.Read ( reader );
                        break;

                    case BoxType.minf:

                        // MediaType reads the handler, so this case needs hdlr to appear before
                        // minf in the stream. If minf comes first, handler is still null and this
                        // throws NullReferenceException.
                        this.information = new MediaInformation ( MediaType, position, size );
                        this.information.Read ( reader );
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

            if ( header != null )
            {
                header.Write ( writer );
            }

            if ( handler != null )
            {
                handler.Write ( writer );
            }

            if ( information != null )
            {
                information.Write ( writer );
            }
        }
    }
}
