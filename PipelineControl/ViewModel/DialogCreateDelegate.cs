/*
 * Declares a handler that takes a sender and arguments and returns a Boolean.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public delegate Boolean DisplayDialogHandler(object sender, object args);
}
