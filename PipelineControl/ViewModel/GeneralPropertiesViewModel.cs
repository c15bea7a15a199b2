/*
 * Groups the property sections for one document so that a properties view can bind to a single
 * object. The constructor builds generic, video, audio and plugin sections from the same
 * DocumentModel, and each section keeps its own reference to it. The generic and video sections
 * read the document each time a property is queried. The audio section takes its Audio object when
 * it is constructed, so this object reflects the audio settings as they were at that point.
 */
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class GeneralPropertiesViewModel : BaseViewModel
    {
        private readonly GenericPropertiesViewModel genericPropertiesViewModel;
        private readonly VideoPropertiesViewModel videoPropertiesViewModel;
        private readonly AudioPropertiesViewModel audioPropertiesViewModel;
        private readonly PluginPropertiesViewModel pluginPropertiesViewModel;

        public GeneralPropertiesViewModel(DocumentModel documentModel)
        {
            genericPropertiesViewModel = new GenericPropertiesViewModel(documentModel);
            videoPropertiesViewModel = new VideoPropertiesViewModel(documentModel);
            audioPropertiesViewModel = new AudioPropertiesViewModel(documentModel);
            pluginPropertiesViewModel = new PluginPropertiesViewModel(documentModel);
        }

        public GenericPropertiesViewModel GenericPropertiesViewModel
        {
            get { return genericPropertiesViewModel; }
        }

        public VideoPropertiesViewModel VideoPropertiesViewModel
        {
            get { return videoPropertiesViewModel; }
        }

        public AudioPropertiesViewModel AudioPropertiesViewModel
        {
            get { return audioPropertiesViewModel; }
        }

        public PluginPropertiesViewModel PluginPropertiesViewModel
        {
            get { return pluginPropertiesViewModel; }
        }
    }
}
