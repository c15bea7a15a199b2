/*
 * Describes a facility type, including the TypeName used to locate it, and creates facility
 * instances through CreateInstance.
 */
namespace Obratia.Soa {
    using System;
    using Obratia.Soa.Reflection;

    public interface IFacilityFactory {
        Guid Identifier { get; }
        Guid Kind { get; }
        Version Version { get; }
        string Name { get; }
        string Description { get; }
        TypeName TypeName { get; }
        IFacility CreateInstance();
    }
}
