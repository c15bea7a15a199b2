using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Describes a sub-section of an asset.
    /// </summary>
    /// <remarks>Tracks are fragments of Media.  There
    /// are two kinds Tracks.  "Columns Tracks" contain one
    /// value per item and therefor are similar in structure
    /// to Label items.  "Value Tracks" contain a time-series of values
    /// which may be sub-sampled if the associated media is time-based.</remarks>
    [Serializable]
    [ComponentKind("{151809D0-CE76-4189-B0A8-FB7FD07AB894}")]
    [XmlRoot("Track", Namespace = Constants.Schema.Namespace)]
    [KnownType(typeof(Track.TrackValue))]
    [KnownType(typeof(TrackView))]
    [KnownType(typeof(TypeCode))]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class Track : Item
    {
        /// <summary>
        /// Represents an individual value stored in this track.
        /// <remarks>The duration and start of a TrackValue represent
        /// any time boundary into media.</remarks>
        /// </summary>
        [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
        [KnownType(typeof(Track))]
        [Serializable]
        public class TrackValue : Value
        {
            /// <summary>
            /// Keep a reference to the track.
            /// </summary>
            private Track track;

            /// <summary>
            /// Represents the start time.
            /// </summary>
            private Int64 start;

            /// <summary>
            /// Represents the duration.
            /// </summary>
            private Int64 duration;

            /// <summary>
            /// Creates a new instance.
            /// </summary>
            public TrackValue()
            {                
            }

            /// <summary>
            /// Creates a new instance and associates it with a track.
            /// </summary>
            /// <param name="track">The source track.</param>
            public TrackValue(Track track)
            {
                // Values created with this constructor can resolve their type at once. The
                // parameterless constructor leaves the track null until Values or Track assigns
                // it.
                this.track = track;
            }

            /// <summary>
            /// Returns the track for this item.
            /// </summary>
            [XmlIgnore]
            public Track Track
            {
                get
                {
                    return track;
                }
                set
                {
                    this.track = value;
                }
            }

            /// <summary>
            /// Returns the value type of this item.
            /// </summary>
            [XmlIgnore]
            public override Type ValueType
            {
                get
                {
                    // The type always comes from the owning track, so Track must be set before
                    // this is read or it throws.
                    return track.ValueType;
                }
                set
                {
                    // The value type belongs to the track and cannot be set per value.
                    throw new NotImplementedException();
                }
            }

            /// <summary>
            /// Returns the value type of this item.
            /// </summary>
            [XmlIgnore]
            public override string ValueTypeString
            {
                get
                {
                    return track.ValueTypeString;
                }
            }

            /// <summary>
            /// Gets the start time (in media timebase)
            /// </summary>
            [XmlAttribute("start", Namespace = Constants.Schema.Namespace)]
            [DataMember]
            public Int64 Start
            {
                get
                {
                    return start;
                }
                set
                {
                    start = value;
                }
            }


            /// <summary>
            /// Gets the duration (in media timebase)
            /// </summary>
            [XmlAttribute("duration", Namespace = Constants.Schema.Namespace)]
            [DataMember]
            public Int64 Duration
            {
                get
                {
                    return duration;
                }
                set
                {
                    duration = value;
                }
            }
        }

        /// <summary>
        /// Represents the value type.
        /// </summary>
        private Type type;

        /// <summary>
        /// Represents the value type code.
        /// </summary>
        private TypeCode code;

        /// <summary>
        /// Interprets data time scales as decimated time series.
        /// </summary>
        private long scale;

        /// <summary>
        /// Represents how the data is interpreted as a series.
        /// </summary>
        private TrackView view;

        /// <summary>
        /// Holds a list of values.
        /// </summary>
        private List<TrackValue> values;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public Track()
        {
            type = null;
            code = TypeCode.Empty;
            values = new List<TrackValue>();
        }

        /// <summary>
        /// Creates a new instance using the specified object type.
        /// </summary>
        /// <param name="type">A primitive data type.</param>
        public Track(Type type)
        {
            this.type = type;
            this.code = Value.TypeToTypeCode(type);
            values = new List<TrackValue>();
        }

        /// <summary>
        /// Returns the track value type.
        /// </summary>
        [XmlIgnore]
        public Type ValueType
        {
            get
            {
                if (type == null)
                {
                    // The Type is derived lazily from the serialized TypeCode and cached, because
                    // only the code round-trips through XML and data contracts.
                    type = Value.TypeCodeToType(code);
                }

                return type;
            }
            set
            {
                // Type and code are kept in step so either can be serialized or read back.
                type = value;
                code = Value.TypeToTypeCode(type);
            }
        }

        /// <summary>
        /// Returns the string representation of the track value type.
        /// </summary>
        [XmlIgnore]
        public string ValueTypeString
        {
            get
            {
                TypeConverter c = TypeDescriptor.GetConverter(typeof(TypeCode));
                // This is the enum name of the code, for example TypeCode.Int32 gives "Int32".
                return c.ConvertToString(code);
            }
        }

        /// <summary>
        /// Returns the primitive type, the data is stored as.
        /// </summary>
        [XmlAttribute("type", Namespace = Constants.Schema.Namespace)]
        [DataMember]
        public virtual TypeCode TypeCode
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
                type = null;
            }
        }

        /// <summary>
        /// Indicates that the data in this track represents decimated data with 
        /// respect to the time media associated with the Media item.
        /// </summary>
        [XmlAttribute("scale", Namespace = Constants.Schema.Namespace)]
        [DataMember]
        public Int64 TimeScale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        /// <summary>
        /// Indicates how the associated media is interpreted by a container.
        /// </summary>
        [XmlAttribute("view", Namespace = Constants.Schema.Namespace)]
        public TrackView View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
            }
        }

        /// <summary>
        /// Gets or sets the values to store/values in this track.
        /// </summary>
        [XmlElement("Value", Namespace = Constants.Schema.Namespace)]
        [DataMember]
        public List<TrackValue> Values
        {
            get
            {
                if (values != null)
                {
                    foreach (TrackValue tv in values)
                    {
                        if (tv != null && tv.Track == null)
                        {
                            tv.Track = this;
                        }
                    }
                }

                return values;
            }
            set
            {
                values = value;
                // Each value is re-parented so its ValueType resolves against this track. A null
                // list throws here.
                foreach (TrackValue tv in values)
                {
                    tv.Track = this;
                }
            }
        }

        /// <summary>
        /// Creates and adds a new value to the track.
        /// </summary>
        /// <returns>A value object.</returns>
        public TrackValue AddValue()
        {
            // This guards against a null list. A new value is appended at the end and already
            // points to this track.
            if (values == null)
            {
                values = new List<TrackValue>();
            }

            TrackValue value = new TrackValue(this);
            values.Add(value);

            return value;
        }

        /// <summary>
        /// Used to support deep-cloning.
        /// </summary>
        /// <param name="reference">The source item.</param>
        public override void CloneChildren(Item reference)
        {
            if (reference is Track)
            {
                // Only another Track is accepted. Any other Item throws
                // ItemTypeNotCompatibleException below.
                ValueType = ValueType = ((Track)reference).ValueType;
                TimeScale = ((Track)reference).TimeScale;
                TypeCode = ((Track)reference).TypeCode;
                View = ((Track)reference).View;
                Values = ((Track)reference).Values.ConvertAll(v => new TrackValue { Start = v.Start, Duration = v.Duration, ValueString = v.ValueString });
                return;
            }

            throw new ItemTypeNotCompatibleException("The provided Item is not a Track Item.");
        }
    }
}
