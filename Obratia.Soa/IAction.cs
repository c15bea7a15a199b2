/*
 * One action instance: its identity, kind, CLR type, owning facility, display text, behavior,
 * advanced flag and a settable vocabulary definition.
 */
namespace Obratia.Soa {
    using System;

    public interface IAction {
        Guid Identifier { get; }
        Guid Kind { get; }
        Type Type { get; }
        IFacility Facility { get; }
        string Name { get; }
        string Description { get; }
        ActionBehavior Behavior { get; }
        bool Advanced { get; }
        Vocabulary.Action Definition { get; set; }
    }
}
