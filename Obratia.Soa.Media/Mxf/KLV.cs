/*
 * Provides the base for MXF KLV (key-length-value) items. Static helpers decode and encode the BER
 * length field, where a byte below 0x80 is the length itself and 0x80 plus a count is followed by
 * that many big-endian bytes. A factory maps a key UL to a concrete item class, falling back to
 * Dark. Group reads or writes a set by buffering its value in memory and passing a big-endian
 * reader or writer to the subclass. Read starts at the length field, so the caller must have
 * consumed the key first, while Write emits key, length and value itself.
 */
using System;
using System.IO;
using Obratia.Soa.IO;

namespace Obratia.Soa.Media.Mxf
{
	public abstract class KLV
	{
		/// <summary>
		/// This is standard MXF KAG (KLV Alignment Grid) length.
		/// </summary>
		public const int KAG = 512;
		/// <summary>
		/// 16-byte key plus the four-byte length field that WriteLength writes at minimum (0x83 and
		/// three bytes).
		/// </summary>
		public const int SizeOfKL = 16 + 4;
		/// <summary>
		/// 16-byte key plus the nine-byte length field from WriteLongLength (0x88 and eight bytes),
		/// 25 bytes in all.
		/// </summary>
		public const int SizeOfLongKL = 16 + 8 + 1;

		/// <summary>
		/// Stays -1 until a caller sets it, meaning no file position is known.
		/// </summary>
		private long position;
		private UL key;

		public abstract long Length { get; }
		public abstract void Read(Stream stream);
		public abstract void Write(Stream stream);

		/// <summary>
		/// Reads length field.
		/// </summary>
		public static long ReadLength(Stream stream)
		{
			// Read first byte of length 
			// See SMPTE 336B.8
			int length = stream.ReadByte();
			// ReadByte returns -1 at the end of the stream, so the length field was cut off.
			if (length == -1)
			{
				throw new EndOfStreamException();
			}
			long size;
			// If 7th bit of length is set then the following bytes
			// are a bit big-endian representation of the length
			if (length >= 0x80)
			{
				// The low seven bits give how many length bytes follow; more than 8 cannot fit in
				// a long.
				int num = length & 0x7f;
				if (num > 8)
				{
					throw new InvalidDataException();
				}
				size = 0;
				while (num > 0)
				{
					length = stream.ReadByte();
					if (length == -1)
					{
						throw new EndOfStreamException();
					}
					// Accumulates big-endian bytes; for example, 0x83 0x01 0x02 0x03 gives
					// 0x010203 = 66051.
					size = (size << 8) + length;
					num--;
				}
				// Eight bytes whose first byte has its top bit set shift into a negative long,
				// which is rejected here.
				if (size < 0)
				{
					throw new InvalidDataException();
				}
			}
			else
			{
				// Short form: a single byte from 0 to 127 is the length itself.
				size = length;
			}
			return size;
		}

		/// <summary>
		/// Writes length field.
		/// </summary>
		public static void WriteLength(Stream stream, long length)
		{
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			// Always writes the long form with at least three bytes, even for small values, so
			// length 5 becomes 0x83 0x00 0x00 0x05; ReadLength accepts this.
			if (length < 0x1000000)
			{
				stream.WriteByte(0x83);
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
			else if (length < 0x100000000)
			{
				stream.WriteByte(0x84);
				stream.WriteByte((byte)(length >> 24));
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
			else if (length < 0x10000000000)
			{
				stream.WriteByte(0x85);
				stream.WriteByte((byte)(length >> 32));
				stream.WriteByte((byte)(length >> 24));
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
			else if (length < 0x1000000000000)
			{
				stream.WriteByte(0x86);
				stream.WriteByte((byte)(length >> 40));
				stream.WriteByte((byte)(length >> 32));
				stream.WriteByte((byte)(length >> 24));
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
			else if (length < 0x100000000000000)
			{
				stream.WriteByte(0x87);
				stream.WriteByte((byte)(length >> 48));
				stream.WriteByte((byte)(length >> 40));
				stream.WriteByte((byte)(length >> 32));
				stream.WriteByte((byte)(length >> 24));
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
			else
			{
				// Lengths of 2^56 and above take all eight bytes.
				stream.WriteByte(0x88);
				stream.WriteByte((byte)(length >> 56));
				stream.WriteByte((byte)(length >> 48));
				stream.WriteByte((byte)(length >> 40));
				stream.WriteByte((byte)(length >> 32));
				stream.WriteByte((byte)(length >> 24));
				stream.WriteByte((byte)(length >> 16));
				stream.WriteByte((byte)(length >> 8));
				stream.WriteByte((byte)(length >> 0));
			}
		}

		public static void WriteLongLength(Stream stream, long length)
		{
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			// Always writes the nine-byte form, so the field's size does not depend on the value.
			stream.WriteByte(0x88);
			stream.WriteByte((byte)(length >> 56));
			stream.WriteByte((byte)(length >> 48));
			stream.WriteByte((byte)(length >> 40));
			stream.WriteByte((byte)(length >> 32));
			stream.WriteByte((byte)(length >> 24));
			stream.WriteByte((byte)(length >> 16));
			stream.WriteByte((byte)(length >> 8));
			stream.WriteByte((byte)(length >> 0));
		}

		/// <summary>
		/// Reads until size bytes are in the buffer or the stream ends, and returns the count read.
		/// </summary>
		internal static int ReadFully(Stream stream, byte[] buffer, int size)
		{
			int offset = 0;
			int read;
			// Stream.Read may return fewer bytes than asked, so the loop repeats until size is
			// reached or Read returns 0 at end of stream; callers compare the result with size to
			// detect truncation.
			while (offset < size && (read = stream.Read(buffer, offset, size - offset)) > 0)
			{
				offset += read;
			}
			return offset;
		}

		/// <summary>
		/// Several keys share one class: both fill keys go to Fill and all six partition keys go to
		/// Partition, which receive the key to tell the variants apart. Any unmatched key becomes a
		/// Dark item that keeps its key.
		/// </summary>
		public static KLV Create(UL key)
		{
			if (key == UL.MXF_PRIMER)
			{
				return new Primer();
			}
			if (key == UL.MXF_FILL || key == UL.MXF_FILL_V2)
			{
				return new Fill(key);
			}
			if (key == UL.MXF_OPEN_INCOMPLETE_HEADER_PARTITION ||
				key == UL.MXF_CLOSED_INCOMPLETE_HEADER_PARTITION ||
				key == UL.MXF_OPEN_COMPLETE_HEADER_PARTITION ||
				key == UL.MXF_CLOSED_COMPLETE_HEADER_PARTITION ||
				key == UL.MXF_CLOSED_COMPLETE_FOOTER_PARTITION ||
				key == UL.MXF_CLOSED_INCOMPLETE_FOOTER_PARTITION)
			{
				return new Partition(key);
			}
			if (key == UL.MXF_PREFACE_METADATA_SET)
			{
				return new Preface();
			}
			if (key == UL.MXF_IDENTIFICATION_METADATA_SET)
			{
				return new Identification();
			}
			if (key == UL.MXF_CONTENT_STORAGE_METADATA_SET)
			{
				return new ContentStorage();
			}
			if (key == UL.MXF_ESSENCE_CONTAINER_DATA_METADATA_SET)
			{
				return new EssenceContainerData();
			}
			if (key == UL.MXF_MATERIAL_PACKAGE_METADATA_SET)
			{
				return new MaterialPackage();
			}
			if (key == UL.MXF_SOURCE_PACKAGE_METADATA_SET)
			{
				return new SourcePackage();
			}
			if (key == UL.MXF_TRACK_METADATA_SET)
			{
				return new Track(key);
			}
			if (key == UL.MXF_SEQUENCE_METADATA_SET)
			{
				return new Sequence(key);
			}
			if (key == UL.MXF_SOURCECLIP_METADATA_SET)
			{
				return new SourceClip(key);
			}
			if (key == UL.MXF_TIMECODE_COMPONENT_METADATA_SET)
			{
				return new TimecodeComponent(key);
			}
			if (key == UL.MXF_CDCI_PICTURE_ESSENCE_DESCRIPTOR)
			{
				return new CDCIEssenceDescriptor(key);
			}
			if (key == UL.MXF_GC_MPEG2_ESSENCE_DESCRIPTOR)
			{
				return new MPEG2VideoDescriptor();
			}
			if (key == UL.MXF_GENERIC_SOUND_ESSENCE_DESCRIPTOR)
			{
				return new GenericSoundEssenceDescriptor(key);
			}
			if (key == UL.MXF_GC_AES3_AUDIO_ESSENCE_DESCRIPTOR)
			{
				return new Aes3AudioEssenceDescriptor(key);
			}
			if (key == UL.MXF_GC_WAVE_AUDIO_ESSENCE_DESCRIPTOR)
			{
				return new WaveAudioEssenceDescriptor(key);
			}
			if (key == UL.MXF_ANC_DATA_ESSENCE_DESCRIPTOR)
			{
				return new AncDataDescriptor(key);
			}
			if (key == UL.MXF_MULTIPLE_DESCRIPTOR)
			{
				return new MultipleDescriptor();
			}
			if (key == UL.MXF_INDEX_TABLE_SEGMENT)
			{
				return new IndexTable();
			}
			if (key == UL.MXF_NETWORK_LOCATOR)
			{
				return new NetworkLocator();
			}
			return new Dark(key);
		}

		public KLV(UL key)
		{
			this.position = -1;
			this.key = key;
		}

		/// <summary>
		/// Gets or sets the file position of KLV.
		/// </summary>
		public long Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		/// <summary>
		/// Gets the UL of KLV.
		/// </summary>
		public UL Key
		{
			get
			{
				return key;
			}
		}

		/// <summary>
		/// Keeps the default object hash, independent of the key.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// Comparing with a UL compares it against this item's key; any other object falls back
			// to the default reference equality.
			if (obj is UL)
			{
				UL ul = (UL)obj;
				return ul == key;
			}
			return base.Equals(obj);
		}
	}

	/// <summary>
	/// Container for MXF set or pack.
	/// </summary>
	public abstract class Group : KLV
	{
		public Group(UL key) : base(key)
		{
		}

		public abstract void ReadValue(System.IO.BinaryReader reader);
		public abstract void WriteValue(System.IO.BinaryWriter writer);

		public override void Read(Stream stream)
		{
			long length = KLV.ReadLength(stream);
			// The value is buffered in a byte array, so lengths beyond int.MaxValue cannot be
			// held.
			if (length > int.MaxValue)
			{
				throw new InvalidDataException();
			}
			// On a seekable stream, a length larger than the bytes left fails before the buffer is
			// allocated.
			if (stream.CanSeek && length > stream.Length - stream.Position)
			{
				throw new EndOfStreamException();
			}
			byte[] value = new byte[length];
			// A short read means the stream ended inside the value.
			if (KLV.ReadFully(stream, value, value.Length) < value.Length)
			{
				throw new EndOfStreamException();
			}
			// ReadValue works on the in-memory copy, so its reads are confined to this item's
			// value bytes.
			System.IO.BinaryReader reader = new Obratia.Soa.IO.BinaryReader(new MemoryStream(value), ByteOrder.BigEndian);
			ReadValue(reader);
		}

		public override void Write(Stream stream)
		{
			// Unlike Read, Write emits the key itself before the length.
			Key.Write(stream);
			long length = Length;
			KLV.WriteLength(stream, length);
			// The buffer is exactly Length bytes and the MemoryStream over it cannot grow, so
			// WriteValue writing more than Length throws, and writing less leaves trailing zero
			// bytes.
			byte[] value = new byte[length];
			System.IO.BinaryWriter writer = new Obratia.Soa.IO.BinaryWriter(new MemoryStream(value), ByteOrder.BigEndian);
			WriteValue(writer);
			stream.Write(value, 0, value.Length);
		}
	}
}
