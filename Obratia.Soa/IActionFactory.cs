namespace Obratia.Soa {
    using System;

    /// <summary>
    /// Creates action instances and exposes the kind, name, description, behavior and advanced flag
    /// that they share.
    /// </summary>
    public interface IActionFactory {
        Guid Kind { get; }
        string Name { get; }
        string Description { get; }
        ActionBehavior Behavior { get; }
        bool Advanced { get; }
        IAction CreateInstance();
    }
}
