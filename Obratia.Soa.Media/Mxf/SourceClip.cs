#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System.Diagnostics;

    /// <summary>
    /// Represents a <value>SourceClip</value> metadata set.
    /// </summary>
    public class SourceClip : MetadataSet
    {
        /// <summary>
        /// Constructs a <c ref="SourceClip" /> instance.
        /// </summary>
        public SourceClip(UL key)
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
            // Tags set here must match the items Initialize adds, or there is no item to hold the
            // value.
            SetItemValue(0x0201, value);
        }

        /// <summary>
        /// Sets the starting position.
        /// </summary>
        /// <param name="value">
        /// New starting position.
        /// </param>
        public void SetStartPosition(long value)
        {
            SetItemValue(0x1201, value);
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
        /// Sets the source package reference.
        /// </summary>
        /// <param name="value">
        /// New source package reference.
        /// </param>
        public void SetSourcePackageUID(UMID value)
        {
            SetItemValue(0x1101, value);
        }

        /// <summary>
        /// Sets the source track ID.
        /// </summary>
        /// <param name="value">
        /// New source track ID.
        /// </param>
        public void SetSourceTrackID(uint value)
        {
            SetItemValue(0x1102, value);
        }

        /// <summary>
        /// Initializes items and values.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            // Initialize must run before any setter so that each tag has an item.
            base.Initialize(timestamp);
            AddItem(new ULItem(0x0201));
            AddItem(new Int64Item(0x1201));
            AddItem(new Int64Item(0x0202));
            AddItem(new UMIDItem(0x1101));
            AddItem(new UInt32Item(0x1102));
        }

        /// <summary>
        /// Returns a new sub-item instance.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            // Tags not listed fall back to the base set.
            MetadataItem item = null;

            switch (tag)
            {
                case 0x0201:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Data Definition", "SourceClip.Read");
                    item = new ULItem(0x0201);
                    break;
                case 0x1201:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Starting Position", "SourceClip.Read");
                    item = new Int64Item(0x1201);
                    break;
                case 0x0202:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Duration", "SourceClip.Read");
                    item = new Int64Item(0x0202);
                    break;
                case 0x1101:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Source Package ID", "SourceClip.Read");
                    item = new UMIDItem(0x1101);
                    break;
                case 0x1102:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Source Track ID", "SourceClip.Read");
                    item = new UInt32Item(0x1102);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }

            return item;
        }
    }
}
