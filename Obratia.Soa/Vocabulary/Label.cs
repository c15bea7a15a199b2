using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Represents a constant value for all the File entries in an Item.
    /// </summary>
    [Serializable]
    [ComponentKind("{3F3154BE-6DB2-4075-B652-89FA2BD9CE39}")]
    [XmlRoot("Label", Namespace = Constants.Schema.Namespace)]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class Label : Item
    {
    }
}
