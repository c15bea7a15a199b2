/*
 * Declares how a drag source supplies data and an adorner for dragged items.
 */
using System.Windows;

namespace Obratia.Soa.Application.SoaDragDrop
{
  public interface IDragSourceAdvisor
  {
    UIElement SourceElement { get; set; }
    DataObject GetDataObject(object draggedItem);
    UIElement GetAdornElement(UIElement draggedElement);
  }
}
