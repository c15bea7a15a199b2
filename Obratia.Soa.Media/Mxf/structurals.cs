/*
 * Defines two sets. The content storage set lists package and essence-container-data UUIDs in two
 * batches, and the essence container data set links a package UMID with index and body stream IDs.
 * Both follow the MetadataSet pattern: Initialize creates the fixed items, the setters and Add
 * methods change only those items, and CreateItem maps the set's own tags when reading.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{

	public class ContentStorage : MetadataSet
	{
		public
		ContentStorage() :
		base(UL.MXF_CONTENT_STORAGE_METADATA_SET)
		{
		}

		public void
		AddPackage(
		UUID value)
		{
			// Both Add methods throw InvalidOperationException unless the batch item exists, which
			// Initialize or a read supplies; each call appends one UUID.
			UUIDBatchItem item = this.GetItem(0x1901) as UUIDBatchItem;

			if (item == null)
			{
				throw new InvalidOperationException();
			}

			item.AddElement(value);
		}

		public void
		AddEssenceContainerData(
		UUID value)
		{
			UUIDBatchItem item = this.GetItem(0x1902) as UUIDBatchItem;

			if (item == null)
			{
				throw new InvalidOperationException();
			}

			item.AddElement(value);
		}

		public override void 
		Initialize(
		TimeStamp timestamp) 
		{
			base.Initialize(timestamp);

			this.AddItem(new UUIDBatchItem((ushort) 0x1901));
			this.AddItem(new UUIDBatchItem((ushort) 0x1902));
		}

		public override MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x1901:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Packages", "ContentStorage.Read");

					item = new UUIDBatchItem(tag);
					break;
				
				case 0x1902:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "EssenceContainerData", "ContentStorage.Read");

					item = new UUIDBatchItem(tag);
					break;

				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}
	}

	public class EssenceContainerData : MetadataSet
	{
		public
		EssenceContainerData() :
		base(UL.MXF_ESSENCE_CONTAINER_DATA_METADATA_SET)
		{
		}

		public void
		SetLinkedPackageUID(
		UMID value)
		{
			// These setters depend on Initialize having added the linked package, index SID and
			// body SID items; before that, SetItemValue throws.
			this.SetItemValue(0x2701, value);
		}

		public void
		SetIndexSID(
		uint value)
		{
			this.SetItemValue(0x3F06, value);
		}

		public void
		SetBodySID(
		uint value)
		{
			this.SetItemValue(0x3F07, value);
		}

		public override MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x2701:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Linked Package UID", "EssenceContainerData.Read");

					item = new UMIDItem(0x2701);
					break;

				case 0x3F06:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "IndexSID", "EssenceContainerData.Read");

					item = new UInt32Item((ushort) 0x3F06);
					break;
				
				case 0x3F07:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "BodySID", "EssenceContainerData.Read");

					item = new UInt32Item((ushort) 0x3F07);
					break;
					
				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}

		public override void 
		Initialize(
		TimeStamp timestamp) 
		{
			base.Initialize(timestamp);

			this.AddItem(new UMIDItem(0x2701));
			this.AddItem(new UInt32Item((ushort) 0x3F06));
			this.AddItem(new UInt32Item((ushort) 0x3F07));
		}
	}
}
