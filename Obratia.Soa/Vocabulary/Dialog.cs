using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Describes a dialog object.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Email))]
    [XmlInclude(typeof(IM))]
    [XmlRoot("Dialog", Namespace = Constants.Schema.Namespace)]
    public abstract class Dialog : Component
    {
    }
}
