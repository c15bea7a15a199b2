/*
 * Stores a package as a metadata set that holds a package UMID, a name, two timestamps and a batch
 * of track UUIDs, all kept in MetadataSet's tag-keyed item store. Initialize creates the fixed
 * items, so the UID setter and AddTrack can find them, while SetPackageName adds its item when it
 * is first needed. When a set is read, CreateItem maps each known local tag to a typed item and
 * hands any other tag to the base class.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{

	public class GenericPackage : MetadataSet
	{
		public
		GenericPackage(
		UL key) :
		base(key)
		{
		}

		public UMID
		GetPackageUID()
		{
			// The `as` cast yields null both when the tag is absent and when it holds a non-UMID
			// item, and either case throws NullReferenceException instead of returning a default.
			UMIDItem item = this.GetItem(0x4401) as UMIDItem;

			if (item == null)
			{
				throw new NullReferenceException();
			}

			return (UMID) item.Value;
		}

		public void
		SetPackageUID(
		UMID value)
		{
			// SetItemValue only replaces an existing item, so this throws
			// InvalidOperationException until Initialize or a read has created the UID item.
			this.SetItemValue(0x4401, value);
		}

		public void
		SetPackageName(
		string  value)
		{
			// A null name is stored as an empty string, so the string item never receives null.
			if (value == null)
			{
				value = string.Empty;
			}

			this.SetItem((ushort) 0x4402, value);
		}

		public void
		AddTrack(
		UUID value)
		{
			UUIDBatchItem item = this.GetItem(0x4403) as UUIDBatchItem;

			if (item == null)
			{
				throw new InvalidOperationException();
			}

			item.AddElement(value);
		}

		public UUIDBatchItem
		GetTracks()
		{
			return this.GetItem(0x4403) as UUIDBatchItem;
		}

		public override void 
		Initialize(
		TimeStamp timestamp) 
		{
			base.Initialize(timestamp);

			this.AddItem(new UMIDItem(0x4401));
			// Both timestamp items start from the same timestamp argument.
			this.AddItem(new TimeStampItem((ushort) 0x4405, timestamp));
			this.AddItem(new TimeStampItem((ushort) 0x4404, timestamp));
			this.AddItem(new UUIDBatchItem((ushort) 0x4403));
		}

		public override MetadataItem
		CreateItem(
		ushort	tag,
		ushort	length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x4401:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Package UID", "GenericPackage.Read");

					item = new UMIDItem(0x4401);
					break;

				case 0x4402:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Package UID", "GenericPackage.Read");

					item = new StringItem((ushort) 0x4402);
					break;
				
				case 0x4405:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Creation Date", "GenericPackage.Read");

					item = new TimeStampItem((ushort) 0x4405);
					break;

				case 0x4404:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Modification Date", "GenericPackage.Read");

					item = new TimeStampItem((ushort) 0x4404);
					break;
				
				case 0x4403:
					if (Namespace.TraceVerbose)
						Trace.WriteLineIf(Namespace.TraceVerbose, "Tracks", "GenericPackage.Read");

					item = new UUIDBatchItem((ushort) 0x4403);
					break;

				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}
	}
}
