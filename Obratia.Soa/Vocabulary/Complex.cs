/*
 * Complex is a Value made of a name and a list of Property items, identified by a GUID that the
 * constructor generates. It can be written by XmlSerializer (the Xml* attributes) and by
 * DataContract serialization. Equality, the == and != operators and hashing all compare only
 * Identifier. PropertiesEqual compares the property lists by their contents instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
  [Serializable]
  [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
  [KnownType(typeof(Property))]
  public class Complex : Value
  {
    private List<Property> properties;
    private Guid identifier = Guid.Empty;
    private string name = String.Empty;

    public Complex()
    {
      // Each instance built with this constructor gets a fresh GUID. Two such instances therefore
      // compare unequal until one Identifier is assigned the other's value.
      identifier = Guid.NewGuid();
      properties = new List<Property>();
    }

    [XmlIgnore]
    public override Type ValueType
    {
      get
      {
        return typeof(Complex);
      }
      // The reported type is fixed to Complex, so any assignment throws.
      set
      {
        throw new InvalidOperationException();
      }
    }

    [XmlIgnore]
    public override string ValueTypeString
    {
      get
      {
        return "Complex";
      }
    }

    [XmlAttribute("identifier", Namespace = "urn:obratia.net:soa:core")]
    [DataMember]
    public Guid Identifier
    {
      get
      {
        return identifier;
      }
      set
      {
        identifier = value;
      }
    }

    [XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
    [DataMember]
    public string Name
    {
      get
      {
        return name;
      }

      set
      {
        name = value;
      }
    }

    [DataMember]
    [XmlElement("Property", Namespace = "urn:obratia.net:soa:core", Type = typeof(Property))]
    public List<Property> Properties
    {
      get
      {
        return properties;
      }
      set
      {
        properties = value;
      }
    }

    /// <summary>
    /// Recreates the list if Properties was set to null. A property that the list already Contains
    /// is rejected with ArgumentException instead of being added twice.
    /// </summary>
    public void AddParameter(Parameter parameter)
    {
      if (properties == null)
      {
        properties = new List<Property>();
      }
      if (properties.Contains((Property)parameter))
      {
        throw new ArgumentException();
      }
      properties.Add((Property)parameter);
    }

    /// <summary>
    /// The operands are cast to object so that the null tests use reference comparison rather than
    /// calling this operator again. Two nulls are equal, one null is unequal, and otherwise only
    /// the identifiers are compared.
    /// </summary>
    public static bool operator ==(Complex a, Complex b)
    {
      if (null == (object)a && null == (object)b)
      {
        return true;
      }

      if (null == (object)a || null == (object)b)
      {
        return false;
      }

      return a.Identifier == b.Identifier;
    }

    public static bool operator !=(Complex a, Complex b)
    {
      if (null == (object)a && null == (object)b)
      {
        return false;
      }

      if (null == (object)a || null == (object)b)
      {
        return true;
      }

      return a.Identifier != b.Identifier;
    }

    /// <summary>
    /// A bare Guid also counts as equal when it matches this identifier. Any other argument,
    /// including null, is passed to the base implementation.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is Guid)
      {
        Guid id = (Guid)obj;
        return identifier == id;
      }
      if (obj is Complex)
      {
        Complex other = obj as Complex;
        return identifier == other.Identifier;
      }
      return base.Equals(obj);
    }

    /// <summary>
    /// Order is ignored once the counts match. For example, lists [a, b] and [b, a] give true
    /// because each item of this list is found in the other. Two null lists are equal; one null
    /// list is not.
    /// </summary>
    public bool PropertiesEqual(object obj)
    {

      if (null == obj)
      {
        return false;
      }

      if (!(obj is Complex))
      {
        return false;
      }

      Complex other = obj as Complex;
      if (null == this.Properties && null == other.Properties)
      {
        return true;
      }
      if (null == this.Properties || null == other.Properties)
      {
        return false;
      }

      if (this.Properties.Count != other.Properties.Count)
      {
        return false;
      }

      foreach (Property p in this.Properties)
      {
        if (!other.Properties.Contains(p))
        {
          return false;
        }
      }

      return true;

    }

    /// <summary>
    /// The hash comes from the identifier alone, the same value Equals compares, so equal instances
    /// share a hash code.
    /// </summary>
    public override int GetHashCode()
    {
      return identifier.GetHashCode();
    }

    public override string ToString()
    {
      // Name defaults to an empty string.
      return Name;
    }
  }
}
