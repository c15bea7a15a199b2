/*
 * Builds the SDTI content-package system metadata group from a package rate, type, channel handle,
 * continuity count and label, which WriteValue writes as a fixed 57-byte value. The rate defaults
 * to the 29.97 code. Callers such as the D10 writer set the label before writing. Reading leaves
 * all fields unchanged.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class CPSystemMetadataElement : Group
    {
        /// <summary>
        /// Bit masks for the leading bitmap byte; the 0x5C written first equals SmpteLabel |
        /// UserDate | PictureItem | SoundItem.
        /// </summary>
        const byte FecActive     = 0x80;
        const byte SmpteLabel    = 0x40;
        const byte CreationDate  = 0x20;
        const byte UserDate      = 0x10;
        const byte PictureItem   = 0x08;
        const byte SoundItem     = 0x04;
        const byte DataItem      = 0x02;
        const byte ControlElement = 0x01;

        /// <summary>
        /// Rate codes accepted by PackageRate and written as the second value byte.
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

        /// <summary>
        /// Must be set before WriteValue, which writes it directly after the counters.
        /// </summary>
        UL universalLabel;
        byte packageRate;
        byte packageType;
        ushort channelHandle;
        ushort continuityCount;

        public CPSystemMetadataElement()
            : base(UL.MXF_SDTI_CP_SYSTEM_METADATA_ELEMENT)
        {
            packageRate = PackageRate29_97;
            packageType = 00;
            channelHandle = 0;
            continuityCount = 0;
        }

        public override long Length
        {
            // Must match WriteValue: 7 bytes of flag, rate, type and counters, then the label,
            // then 34 bytes of reserved and unit arrays, so the total holds only while the label
            // writes 16 bytes.
            get { return 57; }
        }

        public byte PackageRate
        {
            get { return packageRate; }
            set { packageRate = value; }
        }

        public UL UniversalLabel
        {
            get { return universalLabel; }
            set { universalLabel = value; }
        }

        public ushort ChannelHandle
        {
            get { return channelHandle; }
            set { channelHandle = value; }
        }

        public ushort ContinuityCount
        {
            get { return continuityCount; }
            set { continuityCount = value; }
        }

        public override void ReadValue(BinaryReader reader)
        {
            
        }

        public override void WriteValue(BinaryWriter writer)
        {
            writer.Write((byte)0x5C);
            writer.Write(packageRate);
            writer.Write(packageType);
            // BinaryWriter writes both ushort fields little-endian.
            writer.Write(channelHandle);
            writer.Write(continuityCount);
            universalLabel.Write(writer);
            byte[] reserved = new byte[17];
            writer.Write(reserved);
            
            byte[] units = new byte[17];
            units[0] = 0x81;
            writer.Write(units);
        }
    }
}
