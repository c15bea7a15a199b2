/*
 * An element type that adds nothing to what Element provides.
 */
using System.Xml.Serialization;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public class DocumentPrivate : Element
    {
    }
}
