namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;

    /// <summary>
    /// Condition serializes under the "urn:obratia.net:soa:core" namespace.
    /// </summary>
    public interface IBindableValue {
        bool Bindable { get; }
        [XmlElementAttribute(Namespace="urn:obratia.net:soa:core")]
        GuidField Condition { get; set; }
    }
}
