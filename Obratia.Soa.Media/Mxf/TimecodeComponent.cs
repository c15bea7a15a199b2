#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System.Diagnostics;

    /// <summary>
    /// Represents a <value>TimecodeComponent</value> metadata set.
    /// </summary>
    public class TimecodeComponent : MetadataSet
    {
        /// <summary>
        /// Constructs a <c ref="TimecodeComponent" /> instance.
        /// </summary>
        public TimecodeComponent(UL key)
            : base(key)
        {
        }

        /// <summary>
        /// Sets the data definition.
        /// </summary>
        /// <param name="value">
        /// New data definition.
        /// </param>
        public void SetDataDefinition(UL value)
        {
            SetItemValue(0x0201, value);
        }

        /// <summary>
        /// Sets the duration.
        /// </summary>
        /// <param name="value">
        /// New duration.
        /// </param>
        public void SetDuration(long value)
        {
            SetItemValue(0x0202, value);
        }

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <returns>
        /// The duration.
        /// </returns>
        public long GetDuration()
        {
            // Returns the value from the item added by Initialize for this tag.
            return this.GetItemValue<long>(0x0202);
        }

        /// <summary>
        /// Sets the rounded time code base.
        /// </summary>
        /// <param name="value">
        /// Time code base.
        /// </param>
        public void SetTimecodeBase(ushort value)
        {
            SetItemValue(0x1502, value);
        }

        /// <summary>
        /// Sets the starting timecode value.
        /// </summary>
        /// <param name="value">
        /// Start timecode value.
        /// </param>
        public void SetStartingTimecode(long value)
        {
            SetItemValue(0x1501, value);
        }

        /// <summary>
        /// Gets the starting timecode value.
        /// </summary>
        /// <returns>
        /// Start timecode value.
        /// </returns>
        public long GetStartingTimecode()
        {
            return this.GetItemValue<long>(0x1501);
        }

        /// <summary>
        /// Sets the drop frame value.
        /// </summary>
        /// <param name="value">
        /// Drop frame value.
        /// </param>
        public void SetDropFrame(bool value)
        {
            SetItemValue(0x1503, value);
        }

        /// <summary>
        /// Gets the drop frame value.
        /// </summary>
        /// <returns>
        /// Drop frame value.
        /// </returns>
        public bool GetDropFrame()
        {
            return this.GetItemValue<bool>(0x1503);
        }

        /// <summary>
        /// Initializes items and values.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new ULItem(0x0201));
            AddItem(new Int64Item(0x0202));
            AddItem(new Int64Item(0x1501));
            // The base defaults to 30 until a setter changes it.
            AddItem(new UInt16Item(0x1502, 30));
            AddItem(new BooleanItem(0x1503));
        }

        /// <summary>
        /// Returns a new sub-item instance.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;

            switch (tag)
            {
                case 0x0201:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Data Definition", "TimecodeComponent.Read");
                    item = new ULItem(0x0201);
                    break;
                case 0x0202:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Duration", "TimecodeComponent.Read");
                    item = new Int64Item(0x0202);
                    break;
                case 0x1502:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Rounded Time Code Base", "TimecodeComponent.Read");
                    // Read back as a signed 16-bit item, though Initialize creates an unsigned one
                    // for the same tag.
                    item = new Int16Item(0x1502);
                    break;
                case 0x1501:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Position", "TimecodeComponent.Read");
                    item = new Int64Item(0x1501);
                    break;
                case 0x1503:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Drop Frame", "TimecodeComponent.Read");
                    item = new BooleanItem(0x1503);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }

            return item;
        }
    }
}
