/*
 * Exposes a ComponentVersion for versioned types.
 */
namespace Obratia.Soa.Vocabulary {
    using System;

    public interface IVersionable {
        ComponentVersion Version { get; }
    }
}
