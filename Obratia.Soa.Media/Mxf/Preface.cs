/*
 * Builds and reads the preface metadata set. Initialize must run before any Add method, because it
 * creates the empty batches for identifications, essence containers and DM schemes that those
 * methods append to. It also adds the timestamp and version items. CreateItem maps each tag met
 * while reading to its item type and passes the rest to the base set.
 */
namespace Obratia.Soa.Media.Mxf
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	public class Preface : MetadataSet
	{
		#region Constructors

		public Preface() : base(UL.MXF_PREFACE_METADATA_SET)
		{
		}

		#endregion

		#region Public Methods

		public void AddIdentification(UUID value)
		{
			// Throws InvalidOperationException if the identifications batch is missing, as it is
			// before Initialize.
			UUIDBatchItem batch = GetItem(0x3b06) as UUIDBatchItem;
			if (batch == null)
			{
				throw new InvalidOperationException();
			}

			batch.AddElement(value);
		}

		public void SetOperationalPattern(UL value)
		{
			SetItemValue(0x3b09, value);
		}

		public void SetContentStorage(UUID value)
		{
			SetItemValue(0x3b03, value);
		}

		public void AddEssenceContainers(IEnumerable<UL> containers)
		{
			// Adds the containers in enumeration order; if one call throws, the containers added
			// before it stay in the batch.
			foreach (UL key in containers)
			{
				AddEssenceContainer(key);
			}
		}

		public void AddEssenceContainer(UL value)
		{
			ULBatchItem batch = GetItem(0x3B0A) as ULBatchItem;
			if (batch == null)
			{
				throw new InvalidOperationException();
			}

			batch.AddElement(value);
		}

		public void AddDMContainer(UL value)
		{
			ULBatchItem batch = GetItem(0x3B0B) as ULBatchItem;
			if (batch == null)
			{
				throw new InvalidOperationException();
			}

			batch.AddElement(value);
		}

		#endregion

		#region MetadataSet
		public override void Initialize(TimeStamp timestamp)
		{
			base.Initialize(timestamp);

			// The last-modified time is the timestamp passed to Initialize.
			AddItem(new TimeStampItem(0x3B02, timestamp));
			// Version 0x0102 and object model version 1 are fixed defaults, and content storage
			// and operational pattern stay empty until their setters run.
			AddItem(new UInt16Item(0x3B05, 0x0102));
			AddItem(new UInt32Item(0x3B07, 1));
			AddItem(new UUIDBatchItem(0x3B06));
			AddItem(new UUIDItem(0x3b03));
			AddItem(new ULItem(0x3b09));
			AddItem(new ULBatchItem(0x3B0A));
			AddItem(new ULBatchItem(0x3B0B));
		}

		public override MetadataItem CreateItem(ushort tag, ushort length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x3b02:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Last Modified Date", "Preface.Read");
					item = new TimeStampItem(0x3b02);
					break;
				case 0x3b05:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Version", "Preface.Read");
					item = new Int16Item(0x3B05);
					break;
				case 0x3b07:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Object Model Version", "Preface.Read");
					item = new Int32Item(0x3b07);
					break;
				// Primary package is recognised only on read; nothing here sets it.
				case 0x3b08:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Primary Package", "Preface.Read");
					item = new UUIDItem(0x3b08);
					break;
				case 0x3b06:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Identifications", "Preface.Read");
					item = new UUIDBatchItem(0x3b06);
					break;
				case 0x3b03:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Content Storage", "Preface.Read");
					item = new UUIDItem(0x3b03);
					break;
				case 0x3b09:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Operational Pattern", "Preface.Read");
					item = new ULItem(0x3b09);
					break;
				case 0x3B0A:
					Trace.WriteLineIf(Namespace.TraceVerbose, "EssenceContainers", "Preface.Read");
					item = new ULBatchItem(0x3B0A);
					break;
				case 0x3B0B:
					Trace.WriteLineIf(Namespace.TraceVerbose, "DM Schemes", "Preface.Read");
					item = new ULBatchItem(0x3B0B);
					break;
				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}
		#endregion
	}
}
