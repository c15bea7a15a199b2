/*
 * Writes the SDTI-CP system item that comes before each content package. It holds a system
 * metadata element built from the writer's edit rate, the picture container label, a running
 * continuity count and the frame's user timecode, followed by an empty package metadata element.
 * Write refreshes these fields on one reused system element before serializing it, so each call
 * reflects the current frame, and then pads the item out to Length with a filler. Length counts 20
 * bytes of key and length per element plus the element values, and rounds up to the key alignment
 * grid when one is set.
 */
#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System;
    using System.IO;

    using Obratia.Soa.IO;

    /// <summary>
    /// Represents a <value>SdtiSystemGenericContainer</value> system item.
    /// </summary>
    public class SdtiSystemItem : SystemItem
    {
        /// <summary>
        /// Represents the SDTI CP system metadata element.
        /// </summary>
        /// <remarks>
        /// The System metadata element shall include all<br/>
        /// metadata applicable to a particular Content Package.<br/>
        /// This means that if the Content Package is repeated due to KLV alignment,<br/>
        /// the System metadata element shall be included.
        /// </remarks>
        public class SdtiSystemMetadataElement : Group
        {
            /// <summary>
            /// Rate byte values in the form SetPackageRate produces: a base rate code shifted left
            /// one bit, with bit 0 set for rates with a 1001 denominator.
            /// </summary>
            public const byte PackageRate23_976 = 3;

            public const byte PackageRate24 = 2;

            public const byte PackageRate25 = 4;

            public const byte PackageRate29_97 = 7;

            public const byte PackageRate30 = 6;

            public const byte PackageRate48 = 8;

            public const byte PackageRate50 = 10;

            public const byte PackageRate59_94 = 13;

            public const byte PackageRate60 = 12;

            public const byte PackageRate72 = 14;

            public const byte PackageRate75 = 16;

            public const byte PackageRate90 = 18;

            public const byte PackageRate96 = 20;

            public const byte PackageRate100 = 22;

            public const byte PackageRate120 = 24;

            private UL universalLabel;

            private byte packageRate;

            private byte packageType;

            private ushort channelHandle;

            private ushort continuityCount;

            /// <summary>
            /// Seventeen-byte date blocks. SetCreationDate fills bytes 0 to 8 and SetUserDate fills
            /// bytes 0 to 4; the remaining bytes stay zero from the constructor.
            /// </summary>
            private byte[] creationDate;

            private byte[] userDate;

            public SdtiSystemMetadataElement()
                : base(UL.MXF_SDTI_CP_SYSTEM_METADATA_ELEMENT)
            {
                // Holds the 30000/1001 code until SetPackageRate is called.
                this.packageRate = SdtiSystemMetadataElement.PackageRate29_97;
                this.packageType = 0;
                this.channelHandle = 0;
                this.continuityCount = 0;

                this.creationDate = new byte[17];
                this.userDate = new byte[17];
            }

            /// <summary>
            /// Returns the element length.
            /// </summary>
            public override long Length
            {
                get
                {
                    // The value size WriteValue produces: 1 + 1 + 1 + 2 + 2 + 16 for the label +
                    // 17 + 17 = 57. WriteValue and this figure must change together.
                    return 57;
                }
            }

            public byte PackageRate
            {
                get
                {
                    return this.packageRate;
                }

                set
                {
                    this.packageRate = value;
                }
            }

            public UL UniversalLabel
            {
                get
                {
                    return this.universalLabel;
                }

                set
                {
                    this.universalLabel = value;
                }
            }

            public ushort ChannelHandle
            {
                get
                {
                    return this.channelHandle;
                }

                set
                {
                    this.channelHandle = value;
                }
            }

            public ushort ContinuityCount
            {
                get
                {
                    return this.continuityCount;
                }

                set
                {
                    this.continuityCount = value;
                }
            }

            public void SetPackageRate(Rational value)
            {
                // Rounds the rate up to a whole number, so 30000/1001 (29.97) becomes 30 and
                // 24000/1001 becomes 24. Any result not listed, such as 15, throws
                // NotSupportedException.
                int rate = (int)Math.Ceiling(
                    (double)value.Numerator / (double)value.Denominator);

                switch (rate)
                {
                    case 24:
                        this.packageRate = 1;
                        break;
                    case 25:
                        this.packageRate = 2;
                        break;
                    case 30:
                        this.packageRate = 3;
                        break;
                    case 48:
                        this.packageRate = 4;
                        break;
                    case 50:
                        this.packageRate = 5;
                        break;
                    case 60:
                        this.packageRate = 6;
                        break;
                    case 72:
                        this.packageRate = 7;
                        break;
                    case 75:
                        this.packageRate = 8;
                        break;
                    case 90:
                        this.packageRate = 9;
                        break;
                    case 96:
                        this.packageRate = 10;
                        break;
                    case 100:
                        this.packageRate = 11;
                        break;
                    case 120:
                        this.packageRate = 12;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Shifts the base code left one bit and sets bit 0 for 1001 denominators:
                // 30000/1001 gives 3 → 6 → 7 and 25/1 gives 2 → 4, the same values as the
                // constants above.
                this.packageRate <<= 1;

                if (value.Denominator == 1001)
                {
                    this.packageRate |= 1;
                }
            }

            /// <summary>
            /// Sets the creation date value.
            /// </summary>
            public void SetCreationDate(DateTimeOffset time)
            {
                // Fields are taken in UTC and each one is passed through TimeCode.BinaryToDecimal;
                // the year keeps only its last two digits.
                time = time.ToUniversalTime();
                this.creationDate[0] = 130;
                this.creationDate[1] = 0;
                this.creationDate[2] = TimeCode.BinaryToDecimal((byte)time.Second);
                this.creationDate[3] = TimeCode.BinaryToDecimal((byte)time.Minute);
                this.creationDate[4] = TimeCode.BinaryToDecimal((byte)time.Hour);
                this.creationDate[5] = TimeCode.BinaryToDecimal((byte)time.Day);
                this.creationDate[6] = TimeCode.BinaryToDecimal((byte)time.Month);
                this.creationDate[7] = TimeCode.BinaryToDecimal((byte)(time.Year % 100));
                this.creationDate[8] = 0;
            }

            /// <summary>
            /// Sets the user timecode value.
            /// </summary>
            public void SetUserDate(TimeCode time)
            {
                byte frames = time.Frames;
                bool fieldMark = false;
                // At 40 or more frames per timecode second, frames are counted in pairs. The odd
                // bit becomes the field mark and the frame number is halved, so frame 37 at
                // modulus 50 is stored as 18 with the field mark set.
                if (time.Modulus >= 40)
                {
                    fieldMark = ((frames & 0x01) != 0);
                    frames >>= 1;
                }

                this.userDate[0] = 129;
                this.userDate[1] = TimeCode.BinaryToDecimal(frames);
                if (time.DropFrame)
                {
                    // Drop frame is flagged by bit 0x40 of the frames byte.
                    this.userDate[1] |= 0x40;
                }

                this.userDate[2] = TimeCode.BinaryToDecimal(time.Seconds);
                if (fieldMark)
                {
                    // The field mark goes into bit 0x80 of the seconds byte.
                    this.userDate[2] |= 0x80;
                }

                this.userDate[3] = TimeCode.BinaryToDecimal(time.Minutes);
                this.userDate[4] = TimeCode.BinaryToDecimal(time.Hours);
            }

            public override void ReadValue(System.IO.BinaryReader reader)
            {
            }

            public override void WriteValue(System.IO.BinaryWriter writer)
            {
                // 92 is 0x5C, the sum of the SmpteLabel, UserDate, PictureItem and SoundItem flags
                // declared below (0x40 + 0x10 + 0x08 + 0x04).
                writer.Write((byte)92);
                writer.Write(this.packageRate);
                writer.Write(this.packageType);
                // The order and sizes of these writes give the 57 bytes that Length returns.
                writer.Write(this.channelHandle);
                writer.Write(this.continuityCount);
                this.universalLabel.Write(writer);
                writer.Write(this.creationDate);
                writer.Write(this.userDate);
            }

            /// <summary>
            /// Bit values for the first byte WriteValue writes.
            /// </summary>
            private const byte FecActive = 0x80;

            private const byte SmpteLabel = 0x40;

            private const byte CreationDate = 0x20;

            private const byte UserDate = 0x10;

            private const byte PictureItem = 0x08;

            private const byte SoundItem = 0x04;

            private const byte DataItem = 0x02;

            private const byte ControlElement = 0x01;
        }

        /// <summary>
        /// Represents the SDTI CP package metadata element.
        /// </summary>
        public class SdtiPackageMetadataElement : Group
        {
            public SdtiPackageMetadataElement()
                : base(UL.MXF_SDTI_CP_PACKAGE_METADATA_ELEMENT)
            {
            }

            /// <summary>
            /// Returns the element length.
            /// </summary>
            public override long Length
            {
                get
                {
                    // Has no value bytes; it adds only its 20 bytes of key and length to
                    // SdtiSystemItem.Length.
                    return 0;
                }
            }

            public override void ReadValue(System.IO.BinaryReader reader)
            {
            }

            public override void WriteValue(System.IO.BinaryWriter writer)
            {
            }
        }

        private SdtiSystemMetadataElement system;

        private SdtiPackageMetadataElement package;

        /// <summary>
        /// Source of the continuity count. Write increments it once per call, and it wraps to 0
        /// after 65535 in an unchecked context.
        /// </summary>
        private ushort count;

        public SdtiSystemItem(GenericContainerWriter writer)
            : base(writer)
        {
            this.system = new SdtiSystemMetadataElement();
            this.package = new SdtiPackageMetadataElement();
        }

        /// <summary>
        /// Gets the element length.
        /// </summary>
        public override long Length
        {
            get
            {
                // Without a grid this is 20 + 57 + 20 + 0 = 97. With a 512-byte grid, 20 more for
                // a filler header gives 117, rounded up to 512.
                long length = 20 + this.system.Length;
                length = length + 20 + this.package.Length;

                if (Writer.KeyAlignmentGrid > 0)
                {
                    length += 20;
                    length = length + Writer.KeyAlignmentGrid - (length % Writer.KeyAlignmentGrid);
                }

                return length;
            }
        }

        /// <summary>
        /// Writes one essence item.
        /// </summary>
        public override void Write(Stream stream, TimeCode time)
        {
            this.system.UniversalLabel = this.Writer.Picture.Container;
            // Each call takes the next count, so the first item written carries 0.
            this.system.ContinuityCount = this.count++;
            // Recomputed on every call from the writer's current edit rate; an unsupported rate
            // throws here, before anything is written.
            this.system.SetPackageRate(this.Writer.EditRate);
            this.system.SetUserDate(time);
            this.system.Write(stream);
            this.package.Write(stream);

            // Space left after both elements. With a 512 grid this is 512 - 20 - 57 - 20 - 0 =
            // 415, written as a filler with 395 value bytes so the item ends on the grid. Without
            // a grid the fill is 0 and no filler is written.
            long fill = Length - 20 - this.system.Length - 20 - this.package.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                fill -= 20;
                filler.SetLength(fill);
                filler.Write(stream);
            }
        }
    }
}
