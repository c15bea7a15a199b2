/*
 * Enumerates the two modes Jog and Shuttle, valued zero and one.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
  public enum JogMode
  {
    Jog,
    Shuttle
  }
}
