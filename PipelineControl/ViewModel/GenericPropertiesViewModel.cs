/*
 * Exposes general facts about a document as display strings: the service name, the container with
 * its writing style, and the capture location. It holds only a DocumentModel reference and reads
 * the document on every get, so each value matches the document's current state. Only a
 * MovContainer gets a style label; the property leaves any other container's name as it is.
 */
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class GenericPropertiesViewModel : BaseViewModel
    {
        private readonly DocumentModel documentModel;

        public GenericPropertiesViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
        }

        public string Pipeline
        {
            get { return documentModel.Document.Service.Name; }
        }

        public string Container
        {
            get
            {
                // A non-MOV container returns just its name, for example "MXF".
                string result = documentModel.Container.Name;

                MovContainer movContainer = documentModel.Container as MovContainer;
                if (movContainer != null)
                {
                    // For a MovContainer named "MOV", Open gives "MOV (Open)", and Closed or
                    // Segmented both give "MOV (Closed)". Any other style leaves this label empty,
                    // which gives "MOV ()".
                    string displayContainerStyle = string.Empty;

                    if (movContainer.Style == MovWriter.Open)
                    {
                        displayContainerStyle = "Open";
                    }
                    else if (movContainer.Style == MovWriter.Closed || movContainer.Style == MovWriter.Segmented)
                    {
                        displayContainerStyle = "Closed";
                    }
                    result += " (" + displayContainerStyle + ")";
                }
                return result;
            }
        }

        public string CaptureLocation
        {
            get { return documentModel.Container.Path; }
        }
    }
}
