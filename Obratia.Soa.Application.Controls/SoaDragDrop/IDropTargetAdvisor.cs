/*
 * Declares a drop target's element, its accepted data format and an acceptance test.
 */
using System;
using System.Windows;

namespace Obratia.Soa.Application.SoaDragDrop
{
  public interface IDropTargetAdvisor
  {
    UIElement TargetElement { get; set; }
    Type AcceptedDataFormat { get; }
    bool CanAcceptDropData(IDataObject data);
  }
}
