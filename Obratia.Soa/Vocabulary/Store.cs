using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// An item kept in a store; its files and location say where.
    /// </summary>
    [Serializable]
    [XmlRoot("Store", Namespace = Constants.Schema.Namespace)]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public class Store : Item
    {
    }
}
