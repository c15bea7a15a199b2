#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System.Diagnostics;

    /// <summary>
    /// Represents a <value>Track</value> metadata set.
    /// </summary>
    public class Track : MetadataSet
    {
        /// <summary>
        /// Constructs a <c ref="Track" /> instance.
        /// </summary>
        public Track(UL key)
            : base(key)
        {
        }

        /// <summary>
        /// Sets the track ID.
        /// </summary>
        public void SetTrackID(uint value)
        {
            SetItemValue(0x4801, value);
        }

        /// <summary>
        /// Gets the track ID.
        /// </summary>
        public uint GetTrackID()
        {
            // Values come from items added by Initialize or read from the file.
            return this.GetItemValue<uint>(0x4801);
        }

        /// <summary>
        /// Gets the track name.
        /// </summary>
        public string GetTrackName()
        {
            // Initialize adds no name item, so a name exists only when one was read from the file.
            return this.GetItemValue<string>(0x4802);
        }

        /// <summary>
        /// Sets the track number.
        /// </summary>
        public void SetTrackNumber(uint value)
        {
            SetItemValue(0x4804, value);
        }

        /// <summary>
        /// Sets the edit rate.
        /// </summary>
        public void SetEditRate(Rational value)
        {
            SetItemValue(0x4B01, value);
        }

        /// <summary>
        /// Gets the edit rate.
        /// </summary>
        public Rational GetEditRate()
        {
            return this.GetItemValue<Rational>(0x4B01);
        }

        /// <summary>
        /// Sets the sequence reference.
        /// </summary>
        public void SetSequenceReference(UUID value)
        {
            SetItemValue(0x4803, value);
        }

        /// <summary>
        /// Gets the sequence reference.
        /// </summary>
        public UUID GetSequenceReference()
        {
            return this.GetItemValue<UUID>(0x4803);
        }

        /// <summary>
        /// Initializes items and values.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new UInt32Item(0x4801));
            AddItem(new UInt32Item(0x4804));
            AddItem(new RationalItem(0x4B01));
            // The origin item is added but has no setter here, so it keeps its default.
            AddItem(new Int64Item(0x4B02));
            AddItem(new UUIDItem(0x4803));
        }

        /// <summary>
        /// Returns a new sub-item instance.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            // Tags not listed fall back to the base set.
            MetadataItem item;

            switch (tag)
            {
                case 0x4801:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Track ID", "Track.Read");
                    item = new UInt32Item(0x4801);
                    break;
                case 0x4804:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Track Number", "Track.Read");
                    item = new UInt32Item(0x4804);
                    break;
                case 0x4802:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Track Name", "Track.Read");
                    item = new StringItem(0x4802);
                    break;
                case 0x4B01:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Edit Rate", "Track.Read");
                    item = new RationalItem(0x4B01);
                    break;
                case 0x4B02:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Origin", "Track.Read");
                    item = new Int64Item(0x4B02);
                    break;
                case 0x4803:
                    Trace.WriteLineIf(Namespace.TraceVerbose, "Sequence", "Track.Read");
                    item = new UUIDItem(0x4803);
                    break;
                default:
                    item = base.CreateItem(tag, length);
                    break;
            }

            return item;
        }
    }
}
