/*
 * Lists five client states, each given an explicit int value.
 */
namespace  Obratia.Soa.Pipeline
{
  public enum ClientState : int
  {
    Idle = 0x69646c65,
    Wait = 0x77616974,
    Fill = 0x66696c6c,
    Sync = 0x73796e63,
    Fail = 0x6661696c
  }
}
