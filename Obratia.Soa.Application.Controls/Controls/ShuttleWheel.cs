/*
 * Declares the handler delegate signature that receives ShuttleEventArgs with its sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
  public delegate void ShuttledRoutedEventHandler(object sender, ShuttleEventArgs args);
}
