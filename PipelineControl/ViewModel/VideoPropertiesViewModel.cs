/*
 * Formats the document's video settings for a properties view: codec category, vertical resolution
 * and frame rate. Each getter reads documentModel.Document.Video afresh, so the values follow the
 * document rather than a snapshot taken at construction.
 */
using System.ComponentModel;

using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class VideoPropertiesViewModel : BaseViewModel
    {
        private readonly DocumentModel documentModel;

        public VideoPropertiesViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
        }

        public string Codec
        {
            get
            {
                // The document video is converted on every read just to get its Category. The type
                // converter for that value's type then produces the displayed text.
                var video = VideoConfigurationViewModel.GetVideoFromDocumentVideo(documentModel.Document.Video);
                TypeConverter converter = TypeDescriptor.GetConverter(video.Category);
                return converter.ConvertToString(video.Category);
            }
        }

        public string VerticalResolution
        {
            get
            {
                // Same converter approach as Codec, applied directly to the document's
                // VerticalResolution value.
                TypeConverter converter = TypeDescriptor.GetConverter(documentModel.Document.Video.VerticalResolution);
                return converter.ConvertToString(documentModel.Document.Video.VerticalResolution);
            }
        }

        public string FrameRate
        {
            get { return documentModel.Document.Video.FrameRate.ToString(); }
        }
    }
}
