using System.Windows.Threading;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Pipeline.Events;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.ClipEditing;
using COLORS = Obratia.Soa.Application.Pipeline.Properties.Colors;
using IMAGES = Obratia.Soa.Application.Pipeline.Properties.Images;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  /// Applies the shared ClipsViewModel behaviour to a LogDocumentModel and adds nothing of its own.
  /// </summary>
  public class LogClipsViewModel : ClipsViewModel<LogDocumentModel>
  {
    public LogClipsViewModel(LogDocumentModel documentModel) : base(documentModel) { }
  }
}
