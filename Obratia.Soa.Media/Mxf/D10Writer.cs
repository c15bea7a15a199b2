/*
 * Writes D10 content packages into an SDTI generic container. Setting PictureCoding picks the
 * essence container label, edit rate and package rate. The picture and sound item sizes, index
 * entries and descriptors all depend on that choice, so it must be set before lengths are read or
 * headers and packages are written. Each package is a system item, a picture item and a sound
 * item, each padded with a filler to its computed length. Audio goes through a D10AesEncoder whose
 * format and channel count are exposed here.
 */
using System;

namespace Obratia.Soa.Media.Mxf
{
    public class D10Writer : SDTIWriter
    {
        /// <summary>
        /// Picture element value sizes for each coding and line standard, used by
        /// PictureItemLength.
        /// </summary>
        public const uint D10_30_525 = 125125;
        public const uint D10_30_625 = 150000;
        public const uint D10_40_525 = 166833;
        public const uint D10_40_625 = 200000;
        public const uint D10_50_525 = 208541;
        public const uint D10_50_625 = 250000;

        private UL essence = null;
        private UL pictureCoding = null;

        private D10AesEncoder audio = null;
        private Rational aspectRatio;

        public D10Writer(uint alignment) : base(alignment)
        {
            audio = new D10AesEncoder();
        }

        public override Rational EditRate
        {
            get { return base.EditRate; }
            // Ignores assignments; the edit rate is only set by the PictureCoding setter.
            set { }
        }

        public override UL PictureCoding
        {
            get { return pictureCoding; }
            set
            {
                // Stored before the match, so an unsupported coding stays in this field after the
                // throw, while essence and the edit rate keep their earlier values.
                pictureCoding = value;
                if(pictureCoding == UL.D10_50_525_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_50_525_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(30000, 1001);
                    PackageRate = CPSystemMetadataElement.PackageRate29_97;
                }
                else if (pictureCoding == UL.D10_40_525_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_40_525_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(30000, 1001);
                    PackageRate = CPSystemMetadataElement.PackageRate29_97;
                }
                else if (pictureCoding == UL.D10_30_525_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_30_525_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(30000, 1001);
                    PackageRate = CPSystemMetadataElement.PackageRate29_97;
                }
                else if (pictureCoding == UL.D10_50_625_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_50_625_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(2500, 100);
                    PackageRate = CPSystemMetadataElement.PackageRate25;
                }
                else if(pictureCoding == UL.D10_40_625_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_40_625_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(2500, 100);
                    PackageRate = CPSystemMetadataElement.PackageRate25;
                }
                else if (pictureCoding == UL.D10_30_625_PICTURE_CODING)
                {
                    essence = UL.MXF_GC_D10_30_625_ESSENCE_CONTAINER;
                    base.EditRate = new Rational(2500, 100);
                    PackageRate = CPSystemMetadataElement.PackageRate25;
                }
                else
                    throw new NotSupportedException();
            }
        }

        public override AudioFormat AudioFormat
        {
            get { return audio.Format; }
            set { audio.Format = value; }
        }

        public override int Channels
        {
            get { return audio.Channels; }
            set { audio.Channels = value; }
        }

        public override void SetAspectRatio(int numerator, int denominator)
        {
            aspectRatio = new Rational(numerator, denominator);
        }

        public long PictureItemLength
        {
            get 
            {
                // Stays 0 when no coding matches, which leaves only the 20-byte header.
                long val = 0;

                if (pictureCoding == UL.D10_30_525_PICTURE_CODING)
                    val = D10_30_525;
                if (pictureCoding == UL.D10_40_525_PICTURE_CODING)
                    val = D10_40_525;
                if (pictureCoding == UL.D10_50_525_PICTURE_CODING)
                    val = D10_50_525;
                if (pictureCoding == UL.D10_30_625_PICTURE_CODING)
                    val = D10_30_625;
                if (pictureCoding == UL.D10_40_625_PICTURE_CODING)
                    val = D10_40_625;
                if (pictureCoding == UL.D10_50_625_PICTURE_CODING)
                    val = D10_50_625;

                // Adds 20 bytes for the element key and length, the same 20 that the write methods
                // subtract.
                val = 20 + val; 

                // With a grid, reserves 20 more for a filler header and rounds up to the next
                // multiple, adding a whole grid when already aligned; e.g. D10 50 525 with grid
                // 512: 208541 + 20 + 20 = 208581, 208581 % 512 = 197, result 208896.
                if (KeyAlignmentGrid > 0)
                {
                    val += 20;
                    val = val + KeyAlignmentGrid - (val % KeyAlignmentGrid);
                }
                return val;
            }
        }

        public long SoundItemLength
        {
            get 
            {
                long samples;
                int remainder;

                // Rounds samples per edit unit up to a whole number: 1001 * 48000 / 30000 = 1601
                // remainder 18000, so 1602; at 2500/100 it is exactly 1920.
                samples = EditRate.Denominator * 48000 / EditRate.Numerator;
                remainder = (int)(EditRate.Denominator * 48000 % EditRate.Numerator);
                if (remainder > 0)
                    samples++;

                // Sizes the element for the largest frame: a 4-byte header plus eight 4-byte
                // channel words per sample.
                long val = 4 + (samples * 4 * 8);
                val = 20 + val;

                if (KeyAlignmentGrid > 0)
                {
                    val += 20;
                    val = val + KeyAlignmentGrid - (val % KeyAlignmentGrid);
                }
                else if (remainder > 0)
                {
                    // Without a grid, a cadence with shorter frames still gets 20 bytes for a
                    // filler header; e.g. at 29.97, 51288 + 20 = 51308, so a 1601-sample frame
                    // leaves fill 52 and a 32-byte filler value.
                    val += 20;
                }
                return val;
            }
        }

        protected override void AddPartitionItems(Partition partition)
        {
            partition.AddEssenceContainer(essence);
        }

        protected override void AddPrefaceItems(Preface preface)
        {
            preface.AddEssenceContainer(essence);
        }

        protected override void AddPackageTracks(Segment header, GenericPackage package, UMID? sourcePackageID)
        {
            // Track 1 is timecode; tracks 2 and 3 match the LinkedTrackID values set on the
            // picture and sound descriptors.
            AddTimeCodeTrack(header, package, 1, 0);

            uint key;

            // Packs key byte 13, 0x01, key byte 15 and 0x00 into a big-endian track number; these
            // are the bytes WritePictureItem and the encoder store at positions 13 to 16 of each
            // element key.
            key = UL.MXF_GC_D10_PICTURE_ELEMENT[13];
            key = key << 8 | 0x01;
            key = key << 8 | UL.MXF_GC_D10_PICTURE_ELEMENT[15];
            key <<= 8;
            AddSourceClipTrack(header, package, 2, key, UL.PICTURE_ESSENCE_TRACK, sourcePackageID);

            key = UL.MXF_GC_D10_AES_SOUND_ELEMENT[13];
            key = key << 8 | 0x01;
            key = key << 8 | UL.MXF_GC_D10_AES_SOUND_ELEMENT[15];
            key <<= 8;
            AddSourceClipTrack(header, package, 3, key, UL.SOUND_ESSENCE_TRACK, sourcePackageID);
        }

        protected override void AddEssenceDescriptors(Segment header, MultipleDescriptor descriptor)
        {
            // Fresh instance IDs link the multiple descriptor to the two sub-descriptors created
            // below.
            UUID picInstance = UUID.NewUUID();
            UUID sndInstance = UUID.NewUUID();

            descriptor.SetEssenceContainer(essence);
            descriptor.AddSubDescriptor(picInstance);
            descriptor.AddSubDescriptor(sndInstance);

            CDCIEssenceDescriptor pic = new CDCIEssenceDescriptor(UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR);
            pic.Initialize(Timestamp);
            pic.SetInstanceUID(picInstance);
            pic.SetLinkedTrackID(2);
            pic.SetSampleRate(EditRate);
            pic.SetEssenceContainer(essence);
            pic.SetSignalStandard(GenericPictureEssenceDescriptor.SignalStandard.SMPTE125M);
            pic.SetFrameLayout(GenericPictureEssenceDescriptor.FrameLayout.SeparateFields);
            // 525-line codings: the 243 displayed lines start 13 lines into the 256 stored lines
            // per field (256 - 13 = 243).
            if(pictureCoding == UL.D10_30_525_PICTURE_CODING || pictureCoding == UL.D10_40_525_PICTURE_CODING || pictureCoding == UL.D10_50_525_PICTURE_CODING)
            {
                pic.SetStoredWidth(720);
                pic.SetStoredHeight(256);
                pic.SetStoredF2Offset(0);
                pic.SetSampledWidth(720);
                pic.SetSampledHeight(256);
                pic.SetSampledXOffset(0);
                pic.SetSampledYOffset(0);
                pic.SetDisplayWidth(720);
                pic.SetDisplayHeight(243);
                pic.SetDisplayXOffset(0);
                pic.SetDisplayYOffset(13);
                pic.SetDisplayF2Offset(0);
                pic.AddVideoLineMap(7);
                pic.AddVideoLineMap(270);
            }
            // 625-line codings: 304 stored lines, of which 288 are displayed from offset 16 (304 -
            // 16 = 288).
            if (pictureCoding == UL.D10_30_625_PICTURE_CODING || pictureCoding == UL.D10_40_625_PICTURE_CODING || pictureCoding == UL.D10_50_625_PICTURE_CODING)
            {
                pic.SetStoredWidth(720);
                pic.SetStoredHeight(304);
                pic.SetStoredF2Offset(0);
                pic.SetSampledWidth(720);
                pic.SetSampledHeight(304);
                pic.SetSampledXOffset(0);
                pic.SetSampledYOffset(0);
                pic.SetDisplayWidth(720);
                pic.SetDisplayHeight(288);
                pic.SetDisplayXOffset(0);
                pic.SetDisplayYOffset(16);
                pic.SetDisplayF2Offset(0);
                pic.AddVideoLineMap(7);
                pic.AddVideoLineMap(320);
            }
            // A zero numerator falls back to 4:3.
            if(aspectRatio.Numerator == 0)
                pic.SetAspectRatio(4, 3);
            else
                pic.SetAspectRatio(aspectRatio);
            pic.SetCaptureGamma(UL.ITU_BT709_TRANSFER_CHARACTERISTIC);
            pic.SetImageAlignmentOffset(0);
            pic.SetImageStartOffset(0);
            pic.SetImageEndOffset(0);
            pic.SetFieldDominance(1);
            pic.SetPictureEssenceCoding(pictureCoding);
            pic.SetComponentDepth(8);
            pic.SetHorizontalSubsampling(2);
            pic.SetVerticalSubsampling(1);
            pic.SetColorSiting(CDCIEssenceDescriptor.ColorSiting.Rec601);
            pic.SetReversedByteOrder(false);
            pic.SetPaddingBits(0);
            pic.SetBlackReferenceLevel(16);
            pic.SetWhiteReferenceLevel(235);
            pic.SetColorRange(225);
            header.Add(pic);

            GenericSoundEssenceDescriptor snd = new GenericSoundEssenceDescriptor(UL.MXF_GENERIC_SOUND_ESSENCE_DESCRIPTOR);
            snd.Initialize(Timestamp);
            snd.SetInstanceUID(sndInstance);
            snd.SetLinkedTrackID(3);
            snd.SetSampleRate(EditRate);
            snd.SetEssenceContainer(essence);
            snd.SetAudioSamplingRate(48000, 1);
            snd.SetLocked(true);
            snd.SetAudioReferenceLevel(0);
            snd.SetChannelCount((uint)Channels);
            // The encoder's Format setter admits only these four formats, so one case always
            // applies.
            switch (audio.Format)
            {
                case AudioFormat.Int16Little:
                case AudioFormat.Int16Big:
                    snd.SetQuantizationBits(16);
                    break;

                case AudioFormat.Int24Little:
                case AudioFormat.Int24Big:
                    snd.SetQuantizationBits(24);
                    break;
            }
            header.Add(snd);
        }

        protected override void AddIndexTableItems(IndexTable indexTable)
        {
            // Delta entries are the offsets of the system, picture and sound items within an edit
            // unit, and the byte count is their sum, so every package must be written at exactly
            // these lengths.
            long pos = 0;
            indexTable.AddDeltaEntry((uint)pos);
            pos += SystemItemLength;
            indexTable.AddDeltaEntry((uint)pos);
            pos += PictureItemLength;
            indexTable.AddDeltaEntry((uint)pos);
            pos += SoundItemLength;
            indexTable.SetEditUnitByteCount((uint)pos);
        }

        public override void WriteSystemItem(System.IO.Stream stream)
        {
            // Hands the container label chosen by PictureCoding to the system item before the base
            // write.
            UniversalLabel = essence;
            base.WriteSystemItem(stream);
        }

        public void WritePictureItem(System.IO.Stream stream, byte[] buffer)
        {
            UL key = new UL(UL.MXF_GC_D10_PICTURE_ELEMENT);
            key[14] = 0x01;
            key[16] = 0x00;
            EssenceElement element = new EssenceElement(key, buffer);
            element.Write(stream);

            // Space left after the element's 20-byte header and value; a filler uses 20 of it for
            // its own header. E.g. grid 512, D10 50 525: 208896 - 20 - 208541 = 335, filler value
            // 315; with no grid, fill is 0 and nothing is written.
            long fill = PictureItemLength - 20 - element.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                filler.SetLength(fill - 20);
                filler.Write(stream);
            }
        }

        public void WriteSoundItem(System.IO.Stream stream, byte[] buffer)
        {
            // The encoder advances its cadence position on each call, so sound items must be
            // written once per frame and in order.
            EssenceElement element = audio.GetSoundElement(buffer);
            element.Write(stream);

            // Same padding as the picture item; at 29.97 with no grid, a 1602-sample frame leaves
            // fill 20, which writes a filler with a zero-length value.
            long fill = SoundItemLength - 20 - element.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                filler.SetLength(fill - 20);
                filler.Write(stream);
            }
        }

        public override void WriteContentPackage(System.IO.Stream stream, byte[] video, byte[] audio)
        {
            // This order has to match the index deltas: system, then picture, then sound.
            WriteSystemItem(stream);
            WritePictureItem(stream, video);
            WriteSoundItem(stream, audio);
        }
    }
}
