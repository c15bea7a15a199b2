/*
 * Holds a video stream's properties as nullable Field wrappers: codec, size, frame rate, bitrate,
 * interlacing flags, chroma, aspect-ratio parts, an ancillary string and the Vbr and IFrame flags.
 * All stored fields go through both serializers under the core XML namespace. NormalizedFramerate
 * and InterlacingPattern are computed on read, carry XmlIgnore and have no DataMember. Summary
 * reads Width, Height and Framerate from here and uses its own fallback values when they are null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(Field<int>))]
    [KnownType(typeof(Field<double>))]
    [KnownType(typeof(Field<bool>))]
    [KnownType(typeof(Field<string>))]
    [XmlRoot("VideoSummary", Namespace = NamespaceUris.Core)]
    public class VideoSummary : Unique
    {
        private Field<string> codec;
        private Field<int> height;
        private Field<int> width;
        private Field<double> framerate;
        private Field<int> bitrate;
        private Field<bool> interlaced;
        private Field<bool> order;
        private Field<string> chroma;
        private Field<int> arWidth;
        private Field<int> arHeight;
        private Field<string> ancillary;
        private Field<bool> vbr;
        private Field<bool> iFrame;

        public VideoSummary()
        {
        }

        [XmlElement("Codec", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Codec
        {
            get { return codec; }
            set { codec = value; }
        }

        /// <summary>
        /// Height and Width back Summary.Height and Summary.Width, which report 0 when either Video
        /// or the field is null.
        /// </summary>
        [DataMember]
        [XmlElement("Height", Namespace = NamespaceUris.Core)]
        public Field<int> Height
        {
            get { return height; }
            set { height = value; }
        }

        [XmlElement("Width", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> Width
        {
            get { return width; }
            set { width = value; }
        }

        [DataMember]
        [XmlElement("Framerate", Namespace = NamespaceUris.Core)]
        public Field<double> Framerate
        {
            get { return framerate; }
            set { framerate = value; }
        }

        [XmlElement("Bitrate", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        /// <summary>
        /// Together with Order this decides InterlacingPattern; when Interlaced is false the frame
        /// is progressive and Order is ignored.
        /// </summary>
        [DataMember]
        [XmlElement("Interlaced", Namespace = NamespaceUris.Core)]
        public Field<bool> Interlaced
        {
            get { return interlaced; }
            set { interlaced = value; }
        }

        /// <summary>
        /// Read only when Interlaced is true: true selects FIELD_1 and false selects FIELD_2.
        /// </summary>
        [DataMember]
        [XmlElement("Order", Namespace = NamespaceUris.Core)]
        public Field<bool> Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// Cuts the rate to two decimals by truncation, not rounding: 29.97002997 scales to 2997
        /// and comes back as 29.97, 23.976 gives 23.97, and 59.999 gives 59.99. Null when Framerate
        /// is null; a new Field is built on every read.
        /// </summary>
        [XmlIgnore]
        public Field<double> NormalizedFramerate
        {
            get
            {
                if (Framerate != null)
                {
                    double integral = 0;
                    int truncated = (int)(Framerate.Value * 100);

                    // Dividing by 100.0 keeps the result a double; an integer divisor would drop
                    // the decimals.
                    integral = truncated / 100.0;

                    Field<double> returnValue = new Field<double>(integral);

                    return returnValue;
                }
                return null;
            }
        }

        /// <summary>
        /// Null when Interlaced is null, or when it is true and Order is null; otherwise FRAME for
        /// progressive, and FIELD_1 or FIELD_2 according to Order.
        /// </summary>
        [XmlIgnore]
        public Field<int> InterlacingPattern
        {
            get
            {
                int pattern = (int)InterlaceType.FIELD_1;

                if (interlaced == null)
                  return null;

                if (interlaced.Value)
                {
                    if (order == null)
                        return null;

                    if (order.Value)
                        pattern = (int)InterlaceType.FIELD_1;
                    else
                        pattern = (int)InterlaceType.FIELD_2;
                }
                else
                    pattern = (int)InterlaceType.FRAME;

                Field<int> returnValue = new Field<int>(pattern);

                return returnValue;
            }
        }

        /// <summary>
        /// Kept as free text; nothing here checks its format.
        /// </summary>
        [XmlElement("Chroma", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<string> Chroma
        {
            get { return chroma; }
            set { chroma = value; }
        }

        // Aspect Ratio Width
        [XmlElement("AspectWidth", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> AspectWidth
        {
            get { return arWidth; }
            set { arWidth = value; }
        }

        /// <summary>
        /// Paired with AspectWidth; the two are stored separately and no ratio is computed here.
        /// </summary>
        [XmlElement("AspectHeight", Namespace = NamespaceUris.Core)]
        [DataMember]
        public Field<int> AspectHeight
        {
            get { return arHeight; }
            set { arHeight = value; }
        }

        [DataMember]
        [XmlElement("Ancillary", Namespace = NamespaceUris.Core)]
        public Field<string> Ancillary
        {
            get { return ancillary; }
            set { ancillary = value; }
        }

        [DataMember]
        [XmlElement("Vbr", Namespace = NamespaceUris.Core)]
        public Field<bool> Vbr
        {
            get { return vbr; }
            set { vbr = value; }
        }

        [DataMember]
        [XmlElement("IFrame", Namespace = NamespaceUris.Core)]
        public Field<bool> IFrame
        {
            get { return iFrame; }
            set { iFrame = value; }
        }
    }
}
