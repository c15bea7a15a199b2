/*
 * Builds and reads a sequence set holding a data definition key, a duration and an ordered batch
 * of structural component IDs. Initialize creates all three items, and AddStructuralComponent
 * depends on that batch. CreateItem maps the same tags when reading and passes any other tag to
 * the base set.
 */
namespace Obratia.Soa.Media.Mxf
{
	using System;
	using System.Diagnostics;

	public class Sequence : MetadataSet
	{
		#region Constructors

		public Sequence(UL key) :
			base(key)
		{
		}

		#endregion

		#region Public Methods

		public void SetDataDefinition(UL value)
		{
			SetItemValue(0x201, value);
		}

		public UL GetDataDefinition()
		{
			return GetItemValue<UL>(0x201);
		}

		public void SetDuration(long value)
		{
			SetItemValue(0x202, value);
		}

		public long GetDuration()
		{
			return GetItemValue<long>(0x202);
		}

		public void AddStructuralComponent(UUID value)
		{
			// Throws InvalidOperationException if the component batch is missing, as it is before
			// Initialize. Components keep the order in which they are added.
			UUIDBatchItem batch = GetItem(0x1001) as UUIDBatchItem;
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

			AddItem(new ULItem(0x201));
			AddItem(new Int64Item(0x202));
			AddItem(new UUIDBatchItem(0x1001));
		}

		public override MetadataItem CreateItem(ushort tag, ushort length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x201:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Data Definition", "Sequence.Read");
					item = new ULItem(0x201);
					break;
				case 0x202:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Duration", "Sequence.Read");
					item = new Int64Item(0x202);
					break;
				case 0x1001:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Structural Components", "Sequence.Read");
					item = new UUIDBatchItem(0x1001);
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
