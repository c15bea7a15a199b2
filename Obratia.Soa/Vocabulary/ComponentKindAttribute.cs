/*
 * Tags a class with a kind Guid parsed from text. FromType reads that Guid back from a type, and
 * gives Guid.Empty when the type has none.
 */
using System;

namespace Obratia.Soa.Vocabulary
{
  /// <summary>
  /// Names the kind of a component class by a Guid.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ComponentKindAttribute : Attribute
  {
    private Guid identifier = Guid.Empty;
    public ComponentKindAttribute(string identifier)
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
      // Inherit is false, so an attribute on a base class does not count for a subclass.
      var attrs = type.GetCustomAttributes(typeof(ComponentKindAttribute), false);
      if (attrs.Length == 0)
      {
        return Guid.Empty;
      }
      return ((ComponentKindAttribute)attrs[0]).Identifier;
    }
  }
}
