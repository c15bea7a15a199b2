/*
 * Tags a class with a GUID given as a string and reads that GUID back from a type through
 * reflection.
 */
using System;

namespace Obratia.Soa.Vocabulary
{
  [AttributeUsage(AttributeTargets.Class)]
  public class CollectionIdentifierAttribute : Attribute
  {
    private Guid identifier = Guid.Empty;
    public CollectionIdentifierAttribute(string identifier)
    {
      // The string must be in a format Guid accepts; otherwise the constructor throws
      // FormatException.
      this.identifier = new Guid(identifier);
    }
    public Guid Identifier
    {
      get
      {
        return identifier;
      }
    }

    /// <summary>
    /// Returns Guid.Empty when the type has no attribute. Because the lookup passes false, an
    /// attribute on a base class is not found.
    /// </summary>
    public static Guid FromType(Type type)
    {
      var attrs = type.GetCustomAttributes(typeof(CollectionIdentifierAttribute), false);
      if (attrs.Length == 0)
      {
        return Guid.Empty;
      }
      var DA = attrs[0] as CollectionIdentifierAttribute;
      return DA.Identifier;
    }
  }
}
