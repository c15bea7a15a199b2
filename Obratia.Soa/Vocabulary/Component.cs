/*
 * Component is an abstract Collection that adds a description and a sealed flag. The sealed flag
 * reaches XML only through the SealedValue string attribute. Neither Sealed nor SealedValue is a
 * DataMember, so DataContract serialization leaves the flag out. GetKind reads a kind GUID from a
 * type's ComponentKindAttribute.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml;

namespace Obratia.Soa.Vocabulary
{
  [Serializable]
  [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
  [KnownType(typeof(Collection))]
  public abstract class Component : Collection
  {
    private string description;
    private bool sealed_ = false;

    public Component()
    {
    }

    [DataMember]
    [XmlAttribute("description", Namespace = "urn:obratia.net:soa:core")]
    public string Description
    {
      get { return description; }
      set
      {
        // The comparison ignores case. A change that only alters letter case is dropped, and no
        // PropertyChanged notification is raised.
        if (String.Compare(description, value, true) == 0)
        {
          return;
        }
        description = value;
        OnPropertyChanged("Description");
      }
    }

    [XmlIgnore]
    public bool Sealed
    {
      get { return sealed_; }
      set
      {
        sealed_ = value;
      }
    }

    [XmlAttribute("sealed", Namespace = "urn:obratia.net:soa:core")]
    public string SealedValue
    {
      get
      {
        // Returning null when the flag is false makes XmlSerializer leave the attribute out. Only
        // a sealed component writes sealed="true".
        if (!sealed_)
        {
          return null;
        }
        return XmlConvert.ToString(sealed_);
      }
      set
      {
        // XmlConvert accepts "true", "false", "1" and "0". A null or any other string throws, and
        // the catch then resets the flag to false.
        try
        {
          sealed_ = XmlConvert.ToBoolean(value);
        }
        catch (Exception)
        {
          sealed_ = false;
        }
      }
    }

    public static Guid GetKind(Type type)
    {
      return ComponentKindAttribute.FromType(type);
    }
  }
}
