/*
 * Declares the handler type for move requests, taking a sender and MoveItemEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.Decorators;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
    public delegate void MoveItemRequestedEventHandler(object sender, MoveItemEventArgs args);
}
