/*
 * Specializes the generic clip list view model for trigger documents, passing the document model
 * to the base and creating a GarbageCollectionTester labelled "TriggerClipsViewModel" for each
 * instance.
 */
using System.Windows.Threading;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  public class TriggerClipsViewModel : ClipsViewModel<TriggerDocumentModel>
  {
    BaseViewModel.GarbageCollectionTester test = new BaseViewModel.GarbageCollectionTester("TriggerClipsViewModel");

    public TriggerClipsViewModel(TriggerDocumentModel documentModel) : base(documentModel) { }
  }
}
