using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// IM dialog object.
    /// </summary>
    [Serializable]
    [ComponentKind("{FB7D16D3-1F37-41e8-B033-17B4F9EBBD51}")]
    [XmlRoot("IM", Namespace = Constants.Schema.Namespace)]
    public class IM : Dialog
    {
    }
}
