using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// A version of an asset's media: its files and location.
    /// </summary>
    [Serializable]
    [XmlRoot("Media", Namespace = Constants.Schema.Namespace)]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class Media : Item
    {
    }
}
