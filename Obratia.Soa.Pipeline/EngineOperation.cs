/*
 * Names four engine operations, starting with None at zero, in order.
 */
namespace Obratia.Soa.Pipeline
{
  public enum EngineOperation : int
  {
    None = 0,
    Preview,
    Capture,
    Playout
  }
}
