/*
 * Models MXF local set entries as typed items that read and write their own value bytes.
 * MetadataItem.Read and Write handle the tag and length framing and call the abstract ReadValue
 * and WriteValue, which each subclass implements for one value type. MetadataItem<T> stores the
 * typed value behind the object-typed Value property. BatchItem<T> adds a count and size header
 * and loops over elements through ReadElement and WriteElement, which the batch, array, time code,
 * delta entry and index entry classes supply. MetadataItemCollection looks items up by tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// One local set entry: a 2-byte tag, a 2-byte length, then the value; Length is the value
    /// length alone.
    /// </summary>
    public abstract class MetadataItem
    {
        /// <summary>
        /// Set only by the constructor. It is the key that MetadataItemCollection.Get and the
        /// owning set match on.
        /// </summary>
        ushort tag;

        public MetadataItem(ushort tag)
        {
            this.tag = tag;
        }

        public ushort Tag { get { return tag; } }

        public abstract object Value { get; set; }

        /// <summary>
        /// Write puts this value in the length field ahead of the value, so it must equal the
        /// number of bytes WriteValue emits. For UInt32Item that is 4, making the whole entry 8
        /// bytes with the tag and length.
        /// </summary>
        public abstract long Length { get; }

        /// <summary>
        /// Reads the value that follows tag and length; the reader ends after length bytes
        /// whatever the value took, so the next entry is read from its start.
        /// </summary>
        public void Read(BinaryReader reader, ushort length)
        {
            // The stream is repositioned afterwards, so it must be seekable. With length 10 and a
            // value that reads 4 bytes, the 6 remaining bytes are skipped. A value that reads past
            // the end is pulled back to the end.
            long end = reader.BaseStream.Position + length;
            ReadValue(reader, length);
            reader.BaseStream.Position = end;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(tag);
            // The length field is 2 bytes wide, so Length is narrowed to ushort here.
            writer.Write((ushort)Length);
            WriteValue(writer);
        }

        protected abstract void ReadValue(BinaryReader reader, ushort length);

        protected abstract void WriteValue(BinaryWriter writer);
    }

    public abstract class MetadataItem<T> : MetadataItem
    {
        /// <summary>
        /// Subclasses assign this field directly in ReadValue. The constructor without a value
        /// leaves it at default(T).
        /// </summary>
        protected T value;

        public MetadataItem(ushort tag) : base(tag) { }

        public MetadataItem(ushort tag, T value) : base(tag) { this.value = value; }

        /// <summary>
        /// The setter's cast throws InvalidCastException when the object is not a T. For example,
        /// assigning an int to a UInt32Item's Value fails, because a boxed int does not unbox to
        /// uint.
        /// </summary>
        public override object Value { get { return value; } set { this.value = (T)value; } }
    }

    public class MetadataItemCollection : List<MetadataItem>
    {
        public MetadataItem Get(ushort tag)
        {
            // List.Find returns the first match or null. If tags are duplicated, the earliest
            // added item wins; if the tag is absent, the caller gets null.
            return Find(item => item.Tag == tag);
        }
    }

    #region Scalar items

    public class BooleanItem : MetadataItem<bool>
    {
        public BooleanItem(ushort tag) : base(tag) { }
        public BooleanItem(ushort tag, bool value) : base(tag, value) { }
        public override long Length { get { return 1; } }
        /// <summary>
        /// Any nonzero byte reads as true, while writing always emits exactly 1 or 0.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadByte() != 0; }
        protected override void WriteValue(BinaryWriter writer) { writer.Write((byte)(value ? 1 : 0)); }
    }

    public class ByteItem : MetadataItem<byte>
    {
        public ByteItem(ushort tag) : base(tag) { }
        public ByteItem(ushort tag, byte value) : base(tag, value) { }
        public override long Length { get { return 1; } }
        /// <summary>
        /// Scalar readers ignore length and read their fixed width; MetadataItem.Read then moves to
        /// the entry's end.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadByte(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class SByteItem : MetadataItem<sbyte>
    {
        public SByteItem(ushort tag) : base(tag) { }
        public SByteItem(ushort tag, sbyte value) : base(tag, value) { }
        public override long Length { get { return 1; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadSByte(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class Int16Item : MetadataItem<short>
    {
        public Int16Item(ushort tag) : base(tag) { }
        public Int16Item(ushort tag, short value) : base(tag, value) { }
        public override long Length { get { return 2; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadInt16(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class UInt16Item : MetadataItem<ushort>
    {
        public UInt16Item(ushort tag) : base(tag) { }
        public UInt16Item(ushort tag, ushort value) : base(tag, value) { }
        public override long Length { get { return 2; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadUInt16(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class Int32Item : MetadataItem<int>
    {
        public Int32Item(ushort tag) : base(tag) { }
        public Int32Item(ushort tag, int value) : base(tag, value) { }
        public override long Length { get { return 4; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadInt32(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class UInt32Item : MetadataItem<uint>
    {
        public UInt32Item(ushort tag) : base(tag) { }
        public UInt32Item(ushort tag, uint value) : base(tag, value) { }
        public override long Length { get { return 4; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadUInt32(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class Int64Item : MetadataItem<long>
    {
        public Int64Item(ushort tag) : base(tag) { }
        public Int64Item(ushort tag, long value) : base(tag, value) { }
        public override long Length { get { return 8; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadInt64(); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    public class ULItem : MetadataItem<UL>
    {
        public ULItem(ushort tag) : base(tag) { }
        public ULItem(ushort tag, UL value) : base(tag, value) { }
        public override long Length { get { return 16; } }
        /// <summary>
        /// Reads into the held UL in place instead of creating a new one. ULBatchItem.ReadElement,
        /// by contrast, builds a fresh UL for each element.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length) { value.Read(reader); }
        protected override void WriteValue(BinaryWriter writer) { value.Write(writer); }
    }

    public class UUIDItem : MetadataItem<UUID>
    {
        public UUIDItem(ushort tag) : base(tag) { }
        public UUIDItem(ushort tag, UUID value) : base(tag, value) { }
        public override long Length { get { return 16; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value.Read(reader); }
        protected override void WriteValue(BinaryWriter writer) { value.Write(writer); }
    }

    public class UMIDItem : MetadataItem<UMID>
    {
        public UMIDItem(ushort tag) : base(tag) { }
        public UMIDItem(ushort tag, UMID value) : base(tag, value) { }
        public override long Length { get { return 32; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value.Read(reader); }
        protected override void WriteValue(BinaryWriter writer) { value.Write(writer); }
    }

    public class RationalItem : MetadataItem<Rational>
    {
        public RationalItem(ushort tag) : base(tag) { }
        public RationalItem(ushort tag, Rational value) : base(tag, value) { }
        public override long Length { get { return 8; } }
        /// <summary>
        /// C# evaluates arguments left to right, so the first Int32 read becomes the numerator and
        /// the second the denominator, matching WriteValue's order.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length) { value = new Rational(reader.ReadInt32(), reader.ReadInt32()); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value.Numerator); writer.Write(value.Denominator); }
    }

    public class TimeStampItem : MetadataItem<TimeStamp>
    {
        public TimeStampItem(ushort tag) : base(tag) { }
        public TimeStampItem(ushort tag, TimeStamp value) : base(tag, value) { }
        public override long Length { get { return 8; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value.Read(reader); }
        protected override void WriteValue(BinaryWriter writer) { value.Write(writer); }
    }

    /// <summary>
    /// UTF-16 big-endian text; a trailing NUL read from a file is dropped.
    /// </summary>
    public class StringItem : MetadataItem<string>
    {
        /// <summary>
        /// Starts from an empty string, so Length is 0 rather than failing on a null value.
        /// </summary>
        public StringItem(ushort tag) : base(tag, string.Empty) { }
        public StringItem(ushort tag, string value) : base(tag, value) { }
        /// <summary>
        /// Counts encoded bytes, not characters: "AB" gives 4.
        /// </summary>
        public override long Length { get { return Encoding.BigEndianUnicode.GetByteCount(value); } }
        /// <summary>
        /// TrimEnd removes every trailing NUL, not only one. WriteValue adds no terminator, so a
        /// value read as "AB\0\0" is written back as 4 bytes.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length) { value = Encoding.BigEndianUnicode.GetString(reader.ReadBytes(length)).TrimEnd('\0'); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(Encoding.BigEndianUnicode.GetBytes(value)); }
    }

    /// <summary>
    /// The raw bytes of an item whose tag the set does not know.
    /// </summary>
    public class DarkItem : MetadataItem<byte[]>
    {
        /// <summary>
        /// Keeps the bytes as read, so WriteValue can emit them unchanged. A new DarkItem has
        /// length 0.
        /// </summary>
        public DarkItem(ushort tag) : base(tag, new byte[0]) { }
        public override long Length { get { return value.Length; } }
        protected override void ReadValue(BinaryReader reader, ushort length) { value = reader.ReadBytes(length); }
        protected override void WriteValue(BinaryWriter writer) { writer.Write(value); }
    }

    #endregion

    #region Batch and array items

    /// <summary>
    /// SMPTE 377M batch or array: a 32-bit element count, a 32-bit element size, the elements.
    /// </summary>
    public abstract class BatchItem<T> : MetadataItem<List<T>>
    {
        public BatchItem(ushort tag) : base(tag, new List<T>()) { }

        public int Count { get { return value.Count; } }

        /// <summary>
        /// The indexer is read-only. AddElement is the only way to grow the list, apart from
        /// ReadValue, which replaces it.
        /// </summary>
        public T this[int index] { get { return value[index]; } }

        public void AddElement(T element)
        {
            value.Add(element);
        }

        /// <summary>
        /// The 8 covers the count and size header. Three delta entries give 8 + 3 * 6 = 26.
        /// </summary>
        public override long Length { get { return 8 + value.Count * ElementSize; } }

        protected abstract int ElementSize { get; }

        protected abstract T ReadElement(BinaryReader reader, int size);

        protected abstract void WriteElement(BinaryWriter writer, T element);

        /// <summary>
        /// The length argument is not used here. The count and element size come from the value's
        /// own header, and the entry's end is restored by MetadataItem.Read.
        /// </summary>
        protected override void ReadValue(BinaryReader reader, ushort length)
        {
            int count = reader.ReadInt32();
            int size = reader.ReadInt32();
            value = new List<T>();
            for (int i = 0; i < count; i++)
            {
                // Steps by the size stored in the file, not by ElementSize. An element recorded as
                // 8 bytes in a 6-byte DeltaEntryArrayItem reads 6 bytes, then skips 2 before the
                // next one.
                long next = reader.BaseStream.Position + size;
                value.Add(ReadElement(reader, size));
                reader.BaseStream.Position = next;
            }
        }

        protected override void WriteValue(BinaryWriter writer)
        {
            writer.Write(value.Count);
            // Writes this class's ElementSize, not the size that was read, so elements read with
            // trailing bytes are written back at the shorter size.
            writer.Write(ElementSize);
            foreach (T element in value)
                WriteElement(writer, element);
        }
    }

    public class UUIDBatchItem : BatchItem<UUID>
    {
        public UUIDBatchItem(ushort tag) : base(tag) { }
        protected override int ElementSize { get { return 16; } }
        protected override UUID ReadElement(BinaryReader reader, int size) { UUID element = new UUID(); element.Read(reader); return element; }
        protected override void WriteElement(BinaryWriter writer, UUID element) { element.Write(writer); }
    }

    public class ULBatchItem : BatchItem<UL>
    {
        public ULBatchItem(ushort tag) : base(tag) { }
        protected override int ElementSize { get { return 16; } }
        protected override UL ReadElement(BinaryReader reader, int size) { UL element = new UL(); element.Read(reader); return element; }
        protected override void WriteElement(BinaryWriter writer, UL element) { element.Write(writer); }
    }

    public class Int32ArrayItem : BatchItem<int>
    {
        public Int32ArrayItem(ushort tag) : base(tag) { }
        protected override int ElementSize { get { return 4; } }
        protected override int ReadElement(BinaryReader reader, int size) { return reader.ReadInt32(); }
        protected override void WriteElement(BinaryWriter writer, int element) { writer.Write(element); }
    }

    public class ByteArrayItem : BatchItem<byte>
    {
        public ByteArrayItem(ushort tag) : base(tag) { }
        protected override int ElementSize { get { return 1; } }
        protected override byte ReadElement(BinaryReader reader, int size) { return reader.ReadByte(); }
        protected override void WriteElement(BinaryWriter writer, byte element) { writer.Write(element); }
    }

    /// <summary>
    /// SMPTE 12M time codes, 8 bytes each: frames, seconds, minutes, hours in BCD (0x40 in the
    /// frames byte marks drop frame), then four bytes of binary groups. The element carries no
    /// rate, so one read back counts at 30 (29.97 when drop frame).
    /// </summary>
    public class TimecodeArrayItem : BatchItem<TimeCode>
    {
        public TimecodeArrayItem(ushort tag) : base(tag) { }

        protected override int ElementSize { get { return 8; } }

        protected override TimeCode ReadElement(BinaryReader reader, int size)
        {
            byte[] bytes = reader.ReadBytes(8);
            // Bit 0x40 of the frames byte carries the drop frame flag and is masked off the frame
            // digits below.
            bool drop = (bytes[0] & 0x40) != 0;
            // The digits stay in BCD here; FromDecimal receives them as read. Each mask keeps only
            // the bits for that field's digits, so 0x59 in the seconds byte stays 0x59.
            TimeCodeTime time = new TimeCodeTime { Frames = (byte)(bytes[0] & 0x3F), Seconds = (byte)(bytes[1] & 0x7F), Minutes = (byte)(bytes[2] & 0x7F), Hours = (byte)(bytes[3] & 0x3F) };
            // Drop frame gives rate 30000/1001; otherwise the rate is 30/1.
            return TimeCode.FromDecimal(time, drop ? 30000 : 30, drop ? 1001 : 1, 30, drop);
        }

        protected override void WriteElement(BinaryWriter writer, TimeCode element)
        {
            // Converts each field back to BCD and sets 0x40 on the frames byte for drop frame.
            writer.Write((byte)(TimeCode.BinaryToDecimal(element.Frames) | (element.DropFrame ? 0x40 : 0)));
            writer.Write(TimeCode.BinaryToDecimal(element.Seconds));
            writer.Write(TimeCode.BinaryToDecimal(element.Minutes));
            writer.Write(TimeCode.BinaryToDecimal(element.Hours));
            // The int 0 writes four zero bytes, so the binary groups are always cleared and any
            // read in are lost.
            writer.Write(0);
        }
    }

    /// <summary>
    /// Index table delta entry (SMPTE 377M): position table index, slice, element delta.
    /// </summary>
    public struct DeltaEntry
    {
        public sbyte PosTableIndex { get; set; }

        public byte Slice { get; set; }

        public uint Delta { get; set; }
    }

    public class DeltaEntryArrayItem : BatchItem<DeltaEntry>
    {
        public DeltaEntryArrayItem(ushort tag) : base(tag) { }

        /// <summary>
        /// 1 byte PosTableIndex, 1 byte Slice, 4 bytes Delta, in the order ReadElement and
        /// WriteElement use.
        /// </summary>
        protected override int ElementSize { get { return 6; } }

        protected override DeltaEntry ReadElement(BinaryReader reader, int size)
        {
            return new DeltaEntry { PosTableIndex = reader.ReadSByte(), Slice = reader.ReadByte(), Delta = reader.ReadUInt32() };
        }

        protected override void WriteElement(BinaryWriter writer, DeltaEntry element)
        {
            writer.Write(element.PosTableIndex);
            writer.Write(element.Slice);
            writer.Write(element.Delta);
        }
    }

    /// <summary>
    /// Index table entry (SMPTE 377M): temporal offset, key frame offset, flags, stream offset,
    /// then one 32-bit offset per slice after the first.
    /// </summary>
    public class IndexEntry
    {
        public sbyte TemporalOffset { get; set; }

        public sbyte KeyFrameOffset { get; set; }

        public byte Flags { get; set; }

        public long StreamOffset { get; set; }

        public uint[] SliceOffset { get; set; }
    }

    public class IndexEntryArrayItem : BatchItem<IndexEntry>
    {
        public IndexEntryArrayItem(ushort tag) : base(tag) { }

        protected override int ElementSize
        {
            // 11 is 1 + 1 + 1 + 8 for the fixed fields. One size is written for every element,
            // taken from the first entry, so every entry must have the same number of slice
            // offsets. With two offsets the size is 19; an empty list gives 11.
            get { return 11 + (Count > 0 ? this[0].SliceOffset.Length * 4 : 0); }
        }

        /// <summary>
        /// The slice count follows from the element size; position table entries after the
        /// slice offsets, if any, are read as further slice offsets.
        /// </summary>
        protected override IndexEntry ReadElement(BinaryReader reader, int size)
        {
            IndexEntry entry = new IndexEntry { TemporalOffset = reader.ReadSByte(), KeyFrameOffset = reader.ReadSByte(), Flags = reader.ReadByte(), StreamOffset = reader.ReadInt64() };
            // Integer division: size 19 gives 2 offsets, size 21 also gives 2, and BatchItem skips
            // the leftover 2 bytes. Any size below 11 yields an empty array through Math.Max.
            entry.SliceOffset = new uint[Math.Max(0, (size - 11) / 4)];
            for (int i = 0; i < entry.SliceOffset.Length; i++)
                entry.SliceOffset[i] = reader.ReadUInt32();
            return entry;
        }

        protected override void WriteElement(BinaryWriter writer, IndexEntry element)
        {
            writer.Write(element.TemporalOffset);
            writer.Write(element.KeyFrameOffset);
            writer.Write(element.Flags);
            writer.Write(element.StreamOffset);
            // Writes as many offsets as this entry holds. If that count differs from the first
            // entry's, the stored element size no longer matches the entry.
            foreach (uint offset in element.SliceOffset)
                writer.Write(offset);
        }
    }

    #endregion
}
