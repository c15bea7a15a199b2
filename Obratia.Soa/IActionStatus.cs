/*
 * Reports whether an action's running state allows pausing.
 */
namespace Obratia.Soa {
    public interface IActionStatus {
        bool PauseSupported { get; }
    }
}
