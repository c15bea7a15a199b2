/*
 * Tags a class with a storage kind Guid parsed from text. FromType reads it back from a type, and
 * gives Guid.Empty for an untagged type.
 */
using System;

namespace Obratia.Soa.Vocabulary
{
  /// <summary>
  /// Names the kind of a storage class by a Guid.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class StorageKindAttribute : Attribute
  {
    private Guid identifier = Guid.Empty;
    public StorageKindAttribute(string identifier)
    {
      this.identifier = new Guid(identifier);
    }
    public Guid Identifier
    {
      get
      {
        return identifier;
      }
    }

    public static Guid FromType(Type type)
    {
      // Only the type's own attribute is read; one on a base class is ignored, because inherit is
      // false.
      var attrs = type.GetCustomAttributes(typeof(StorageKindAttribute), false);
      if (attrs.Length == 0)
      {
        return Guid.Empty;
      }
      return ((StorageKindAttribute)attrs[0]).Identifier;
    }
  }
}
