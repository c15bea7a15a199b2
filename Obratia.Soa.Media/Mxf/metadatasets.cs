/*
 * Keeps a metadata set as a collection of tagged items and reads such sets back tag by tag.
 * Initialize creates the items a set always carries, starting with the instance UID. The
 * SetItemValue path changes only existing items, while the typed SetItem overloads add an item
 * when needed. On reading, ReadValue passes each tag it does not decode itself to the virtual
 * CreateItem, so the most derived class picks the item type, and anything unrecognised becomes a
 * DarkItem. FileDescriptor and AncDataDescriptor add the descriptor tags on top of this.
 */
using System;
using System.Diagnostics;
using System.IO;

using Obratia.Soa.IO;

namespace Obratia.Soa.Media.Mxf
{

	public class MetadataSet : Group
	{
		MetadataItemCollection	items;
	
		public
		MetadataSet(
		UL key) :
		base(key)
		{
			this.items = new MetadataItemCollection();
		}

		public override long
		Length
		{
			get
			{
				long length = 0;

				foreach (MetadataItem item in this.items)
				{
					// The four bytes per item cover the 2-byte tag and 2-byte length that
					// ReadValue reads before each value, so items of 16 and 4 bytes give 28.
					length += (4 + item.Length);
				}

				return length;
			}
		}

		public virtual void
		Initialize(
		TimeStamp timestamp) 
		{
			// Without this item, GetInstanceUID throws and SetInstanceUID fails.
			UUIDItem item = new UUIDItem((ushort) 0x3c0a);
			this.items.Add(item);
		}

		public UUID
		GetInstanceUID()
		{
			// A missing item, or one that is not a UUIDItem, throws NullReferenceException instead
			// of returning a default.
			UUIDItem item = this.GetItem(0x3C0A) as UUIDItem;

			if (item == null)
			{
				throw new NullReferenceException();
			}

			return (UUID) item.Value;
		}

		public void
		SetInstanceUID(
		UUID value)
		{
			this.SetItemValue(0x3C0A, value);
		}

		public UUID
		GetGenerationUID()
		{
			UUIDItem item = this.GetItem(0x102) as UUIDItem;

			if (item == null)
			{
				throw new NullReferenceException();
			}

			return (UUID) item.Value;
		}

		public void
		SetGenerationUID(
		UUID value)
		{
			// Unlike SetInstanceUID, this adds the generation UID item when it is absent, so it
			// works without Initialize.
			this.SetItem((ushort) 0x102, value);
		}

		public void
		AddItem(
		MetadataItem item)
		{
			this.items.Add(item);
		}

		public MetadataItem
		GetItem(
		ushort tag)
		{
			return this.items.Get(tag);
		}

		public T
		GetItemValue<T>(
		ushort tag)
		{
			// Returns default(T) when the tag is absent or its value is not a T, so
			// GetLinkedTrackID returns 0 for a set that never had one.
			T value = default(T);

			MetadataItem item = this.GetItem(tag);

			if ((item != null) && (item.Value is T))
			{
				value = (T) item.Value;
			}

			return value;
		}

		public void
		SetItemValue(
		ushort	tag,
		object	value)
		{
			MetadataItem item = this.items.Get(tag);

			// Only the value of an existing item is replaced, so a tag that Initialize creates
			// must be set after Initialize; otherwise InvalidOperationException is thrown.
			if (item == null)
			{
				throw new InvalidOperationException();
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort	tag,
		bool	value)
		{
			// If the tag is missing or holds an item of another type, a new item of the matching
			// type is added; otherwise the existing item is updated. The other SetItem overloads
			// follow the same rule.
			BooleanItem item = this.items.Get(tag) as BooleanItem;

			if (item == null)
			{
				item = new BooleanItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		byte		value)
		{
			ByteItem item = this.items.Get(tag) as ByteItem;

			if (item == null)
			{
				item = new ByteItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		sbyte		value)
		{
			SByteItem item = this.items.Get(tag) as SByteItem;

			if (item == null)
			{
				item = new SByteItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		short		value)
		{
			Int16Item item = this.items.Get(tag) as Int16Item;

			if (item == null)
			{
				item = new Int16Item(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}			

		public void
		SetItem(
		ushort		tag,
		ushort		value)
		{
			UInt16Item item = this.items.Get(tag) as UInt16Item;

			if (item == null)
			{
				item = new UInt16Item(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		int		value)
		{
			Int32Item item = this.items.Get(tag) as Int32Item;

			if (item == null)
			{
				item = new Int32Item(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		uint		value)
		{
			UInt32Item item = this.items.Get(tag) as UInt32Item;

			if (item == null)
			{
				item = new UInt32Item(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		long		value)
		{
			Int64Item item = this.items.Get(tag) as Int64Item;

			if (item == null)
			{
				item = new Int64Item(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		UL		value)
		{
			ULItem item = this.items.Get(tag) as ULItem;

			if (item == null)
			{
				item = new ULItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		UUID		value)
		{
			UUIDItem item = this.items.Get(tag) as UUIDItem;

			if (item == null)
			{
				item = new UUIDItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public void
		SetItem(
		ushort		tag,
		string		value)
		{
			StringItem item = this.items.Get(tag) as StringItem;

			if (item == null)
			{
				item = new StringItem(tag);
				this.items.Add(item);
			}

			item.Value = value;
		}

		public virtual MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			if (Namespace.TraceVerbose)
				Trace.WriteLineIf(Namespace.TraceVerbose, "Dark Metadata", "MetadataSet.CreateItem");

			// An unknown tag becomes a DarkItem, so its value bytes are still consumed by the read
			// that follows.
			return new DarkItem(tag);
		}

		public override void 
		ReadValue(
		System.IO.BinaryReader reader)
		{
			// Items are read until the end of the base stream, so the reader must cover this set's
			// value and nothing more.
			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				ushort tag = reader.ReadUInt16();
				ushort length = reader.ReadUInt16();

				MetadataItem item = null;

				switch (tag)
				{
					case 0x0102:
						if (Namespace.TraceVerbose)
							Trace.WriteLineIf(Namespace.TraceVerbose, "Generation UID", "MetadataSet.Read");

						item = new UUIDItem(0x0102);
						break;

					case 0x3C0A:
						if (Namespace.TraceVerbose)
							Trace.WriteLineIf(Namespace.TraceVerbose, "Instance UID", "MetadataSet.Read");

						item = new UUIDItem(0x3C0A);
						break;
						
					default:
						item = this.CreateItem(tag, length);
						break;
				}

				if (item != null)
				{
					// Overrides of CreateItem need to return an item for every tag; with null, the
					// value bytes are not consumed and the loop reads its next tag from them.
					item.Read(reader, length);
				
					if (!this.items.Contains(item))
					{
						this.items.Add(item);
					}
				}
			}
		}

		public override void
		WriteValue(
		System.IO.BinaryWriter writer)
		{
			foreach (MetadataItem item in this.items)
			{
				item.Write(writer);
			}
		}
	}

	public class FileDescriptor : MetadataSet
	{
		public
		FileDescriptor(
		UL key) :
		base(key)
		{
		}

		public void
		SetLinkedTrackID(
		UInt32 value)
		{
			this.SetItem((ushort) 0x3006, value);
		}

		public UInt32
		GetLinkedTrackID()
		{
			return this.GetItemValue<UInt32>(0x3006);
		}

		public void
		SetSampleRate(
		Rational value)
		{
			this.SetItemValue(0x3001, value);
		}
	
		public Rational
		GetSampleRate()
		{
			return this.GetItemValue<Rational>(0x3001);
		}
	
		public void
		SetContainerDuration(
		long value)
		{
			this.SetItem((ushort) 0x3002, value);
		}

		public void
		SetEssenceContainer(
		UL value)
		{
			this.SetItemValue(0x3004, value);
		}

		public void
		SetCodec(
		UL value)
		{
			this.SetItem((ushort) 0x3005, value);
		}

		public override void 
		Initialize(
		TimeStamp timestamp) 
		{
			base.Initialize(timestamp);

			// Sample rate and essence container are created here because their setters use
			// SetItemValue; linked track ID, container duration and codec are added by SetItem on
			// first use.
			this.AddItem(new RationalItem((ushort) 0x3001));
			this.AddItem(new ULItem((ushort) 0x3004));
		}

		public override MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x3006:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Linked Track ID", "FileDescriptor.Read");

					item = new UInt32Item((ushort) 0x3006);
					break;

				case 0x3001:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Sample Rate", "FileDescriptor.Read");

					item = new RationalItem((ushort) 0x3001);
					break;
				
				case 0x3002:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Container Duration", "FileDescriptor.Read");

					item = new Int64Item((ushort) 0x3002);
					break;
					
				case 0x3004:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Essence Container", "FileDescriptor.Read");

					item = new ULItem((ushort) 0x3004);
					break;

				case 0x3005:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Codec", "FileDescriptor.Read");

					item = new ULItem((ushort) 0x3005);
					break;

				case 0x2F01:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Locators", "FileDescriptor.Read");

					item = new UUIDBatchItem((ushort) 0x2F01);
					break;

				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}
	}

	public class AncDataDescriptor : FileDescriptor
	{
		public
		AncDataDescriptor(
		UL key) :
		base(key)
		{
		}

		public override void 
		Initialize(
		TimeStamp timestamp) 
		{
			// Adds nothing beyond FileDescriptor, so an ANC descriptor starts with the same items.
			base.Initialize(timestamp);
		}

		public override MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			MetadataItem item = null;
			item = base.CreateItem(tag, length);
			return item;
		}
	}
}
