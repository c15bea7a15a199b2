/*
 * A resource instance tied to its facility by Guid rather than by reference, with descriptive text
 * and a settable Component definition.
 */
namespace Obratia.Soa {
    using System;
    using Obratia.Soa.Vocabulary;

    public interface IResource {
        Guid Identifier { get; }
        Guid Kind { get; }
        Guid Facility { get; }
        string Name { get; }
        string Description { get; }
        Component Definition { get; set; }
    }
}
