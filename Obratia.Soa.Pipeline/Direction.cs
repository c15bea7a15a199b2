/*
 * Names two directions: Foward is zero and Reverse is one.
 */
namespace Obratia.Soa.Pipeline
{
  public enum Direction : int
  {
    Foward = 0,
    Reverse
  }
}
