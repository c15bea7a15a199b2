/*
 * A timecode value held as hours, minutes, seconds and frames, one byte each.
 */
namespace Obratia.Soa.Media
{
    using System.Xml.Serialization;

    public struct TimeCodeTime {
        public byte Hours;
        
        public byte Minutes;
        
        public byte Seconds;
        
        public byte Frames;
    }
}
