/*
 * Wraps one TransmissionDocument for display, exposing its transmission GUID as text through Item.
 */
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TransmissionDocumentViewModel
    {
        public TransmissionDocumentViewModel(TransmissionDocument transmissionDocument)
        {
            this.transmissionDocument = transmissionDocument;
        }

        public string Item
        {
            // Uses the Guid's default ToString form.
            get { return TransmissionDocument.TransmissionGuid.ToString(); }
        }

        public TransmissionDocument TransmissionDocument
        {
            get { return transmissionDocument; }
        }

        TransmissionDocument transmissionDocument;
    }
}
