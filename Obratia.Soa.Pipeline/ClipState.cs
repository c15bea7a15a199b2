/*
 * Lists seven clip states, numbered from zero in declared order.
 */
namespace Obratia.Soa.Pipeline
{
  public enum ClipState : int
  {
    Waiting = 0,
    Opening,
    Opened,
    Closing,
    Closed,
    Failed,
    Cancelled
  };
}
