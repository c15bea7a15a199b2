/*
 * Holds per-document trigger data: a segment count that defaults to 1 and raises no notification.
 */
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public class TriggerDocumentPrivate : DocumentPrivate
    {
        /// <summary>
        /// Being unsigned, the count cannot be negative, but zero is accepted.
        /// </summary>
        uint segments = 1;
        public uint Segments
        {
            get { return segments; }
            set { segments = value; }
        }
    }

}
