/*
 * Enumerates the two modes Split and Dropdown, valued zero and one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obratia.Soa.Application.Controls
{
  public enum SplitButtonMode
  {
    Split,
    Dropdown,
  }
}
