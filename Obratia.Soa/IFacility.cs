/*
 * A facility with identity, version and descriptive text, exposing one factory for each action it
 * offers.
 */
namespace Obratia.Soa {
    using System;

    public interface IFacility {
        Guid Identifier { get; }
        Guid Kind { get; }
        Version Version { get; }
        string Name { get; }
        string Description { get; }
        IActionFactory[] Actions { get; }
    }
}
