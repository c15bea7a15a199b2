using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// An action as written into an exported procedure.
    /// </summary>
    [Serializable]
    [XmlRoot("ExportableAction", Namespace = "urn:obratia.net:soa:core")]
    public class ExportableAction : Document
    {
    }
}
