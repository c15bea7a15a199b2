/*
 * Specializes the generic clip list view model for log documents, only passing the document model
 * to the base.
 */
using System.Windows.Threading;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  public class LogClipsViewModel : ClipsViewModel<LogDocumentModel>
  {
    public LogClipsViewModel(LogDocumentModel documentModel) : base(documentModel) { }
  }
}
