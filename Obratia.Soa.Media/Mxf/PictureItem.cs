/*
 * Base for picture essence items in a generic container. It keeps the edit rate, frame size and
 * aspect ratio, works out how many bytes each frame occupies, adds the picture tracks to the
 * material and source packages, and writes one frame followed by any fill needed to reach that
 * size.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public abstract class PictureItem : EssenceItem
    {
        private const long HEADER_LENGTH = 20;

        private Rational rate;
        private int size;
        private Rational aspect;

        public PictureItem(GenericContainerWriter writer)
            : base(writer)
        {
            // Edit rate starts at 0/0 so SetUninitializedEditRate can tell it was never set;
            // aspect defaults to 4:3.
            rate = new Rational(0, 0);
            aspect = new Rational(4, 3);
        }

        public override Rational EditRate
        {
            get
            {
                return rate;
            }
            set
            {
                rate = value;
            }
        }

        /// <summary>
        /// Takes effect only while the numerator is still 0, so an explicit EditRate assignment or
        /// an earlier call wins.
        /// </summary>
        public void SetUninitializedEditRate(Rational value)
        {
            if (rate.Numerator == 0)
            {
                rate = value;
            }
        }

        public virtual int FrameSize
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        public virtual Rational AspectRatio
        {
            get
            {
                return aspect;
            }
            set
            {
                aspect = value;
            }
        }

        public override long Length
        {
            get
            {
                long length = FrameSize + HEADER_LENGTH;
                // With an alignment grid, room for a second header (the fill's) is added and the
                // total is rounded up to the next grid multiple. For example, FrameSize 232448 and
                // grid 512 give 232468, then 232488; the remainder is 40, and adding 472 gives
                // 232960 = 455 × 512. A total already on the grid still gains a full grid step.
                if (Writer.KeyAlignmentGrid > 0)
                {
                    length += HEADER_LENGTH;
                    length += Writer.KeyAlignmentGrid - (length % Writer.KeyAlignmentGrid);
                }
                return length;
            }
        }

        public override void AddMaterialPackageTracks(Segment header, MaterialPackage material, UMID source, ref uint identifier)
        {
            SourceClip clip = AddSourceClipTrack(header, material, identifier, 0, UL.PICTURE_ESSENCE_TRACK, EditRate, Duration);
            clip.SetSourcePackageUID(source);
            clip.SetSourceTrackID(identifier++);
        }

        public override void AddSourcePackageTracks(Segment header, SourcePackage source, ref uint identifier)
        {
            uint typeCode;
            {
                UL temp = Element;
                // The type code packs Element byte 13, then 0x01, then Element byte 15, then a
                // zero byte; for example, 0x15 and 0x05 give 0x15010500.
                typeCode = temp[13];
                typeCode = (typeCode << 8) | 0x01;
                typeCode = (typeCode << 8) | Element[15];
                typeCode = typeCode << 8;
            }
            AddSourceClipTrack(header, source, identifier++, typeCode, UL.PICTURE_ESSENCE_TRACK, EditRate, Duration);
        }

        //
        // Write item onto a stream
        //

        public override void Write(Stream stream, byte[] buffer, int length)
        {
            // The key is built from Element with byte 14 set to 0x01 and byte 16 set to 0x00.
            EssenceElement essence = new EssenceElement(new UL(Element) { [14] = 0x01, [16] = 0x00 }, buffer, length);
            essence.Write(stream);
            // Bytes left in this frame's slot after the essence element. The fill's own header
            // takes HEADER_LENGTH of them, so its length is the rest.
            long remainder = Length - HEADER_LENGTH - essence.Length;
            if (remainder > 0)
            {
                Fill fill = new Fill();
                fill.SetLength(remainder - HEADER_LENGTH);
                fill.Write(stream);
            }
        }
    }
}
