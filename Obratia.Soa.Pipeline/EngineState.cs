/*
 * Names six engine states, numbered from zero starting at Idle.
 */
namespace Obratia.Soa.Pipeline
{
  public enum EngineState : int
  {
    Idle = 0,
    Teardown,
    Setup,
    Connected,
    Active,
    Retry
  };
}
