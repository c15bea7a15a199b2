/*
 * Describes a resource type, its facility Guid and its TypeName, and creates instances of it
 * through CreateInstance.
 */
namespace Obratia.Soa {
    using System;
    using Obratia.Soa.Reflection;

    public interface IResourceFactory {
        Guid Identifier { get; }
        Guid Kind { get; }
        Guid Facility { get; }
        string Name { get; }
        string Description { get; }
        TypeName TypeName { get; }
        IResource CreateInstance();
    }
}
