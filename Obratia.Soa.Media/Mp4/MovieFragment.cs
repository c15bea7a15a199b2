/*
 * Models a moof box made of an optional mfhd header and a list of traf track fragments. The
 * creation constructor builds the header from a sequence number. The read-path constructor leaves
 * the header null for Read to fill, and Read also appends each traf in stream order and skips
 * other child types. GetSize and Write both visit the header first and then every fragment, so the
 * declared size matches the bytes written.
 */
using System.Collections.Generic;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
    public class MovieFragment : Box
    {
        private MovieFragmentHeader header;
        private List<TrackFragment> tracks;

        public MovieFragment ( uint sequence )
            : base ( BoxType.moof )
        {
            this.header = new MovieFragmentHeader ( sequence );
            this.tracks = new List<TrackFragment> ( );
        }

        public MovieFragment ( long position, uint size )
            : base ( position, size, BoxType.moof )
        {
            this.header = null;
            this.tracks = new List<TrackFragment> ( );
        }

        public int TrackCount
        {
            get { return tracks.Count; }
        }

        public TrackFragment GetTrackFragment ( int index )
        {
            // The index is zero-based in read order; an index out of range throws
            // ArgumentOutOfRangeException.
            return this.tracks [ index ];
        }

        internal protected override uint GetSize ( )
        {
            uint size = base.GetSize ( );

            if ( header != null )
            {
                size += header.GetSize ( );
            }

            foreach ( TrackFragment fragment in this.tracks )
            {
                size += fragment.GetSize ( );
            }

            return size;
        }

        public override void Read ( BinaryReader reader )
        {
            base.Read ( reader );

            long body = this.GetNextPosition ( );
            long position = reader.BaseStream.Position;
            
            // Each pass reads a child's size and type, gives the child its start position so it
            // can locate its end, and continues from where the child's Read stopped.
            while ( position < body )
            {
                uint size = reader.ReadUInt32 ( );
                BoxType type = ( BoxType ) FourCharacterCode.ReadUInt32 ( reader );

                switch ( type )
                {
                    case BoxType.mfhd:

                        // A second mfhd replaces the first.
                        this.header = new MovieFragmentHeader ( position, size );
                        this.header.Read ( reader );
                        break;

                    case BoxType.traf:

                        TrackFragment fragment = new TrackFragment ( position, size );
                        fragment.Read ( reader );
                        this.tracks.Add ( fragment );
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

            if ( this.header != null )
            {
                this.header.Write ( writer );
            }

            foreach ( TrackFragment fragment in this.tracks )
            {
                fragment.Write ( writer );
            }
        }
    }
}
