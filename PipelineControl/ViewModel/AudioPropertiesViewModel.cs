/*
 * Turns the document's audio settings into read-only display strings for a properties view. The
 * constructor converts the document's audio once into an Audio object and keeps it, and each
 * property formats one of that object's values on every get.
 */
using System.ComponentModel;

using Obratia.Soa.Application.Pipeline.Model;
using Audio = Obratia.Soa.Pipeline.QuickTimePresentation.Audio;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class AudioPropertiesViewModel : BaseViewModel
    {
        private readonly DocumentModel documentModel;
        private readonly Audio audio;

        public AudioPropertiesViewModel(DocumentModel documentModel)
        {
            audio = AudioConfigurationViewModel.GetAudioFromDocumentAudio(documentModel.Document.Audio);
        }

        public string Channels
        {
            get { return audio.Channels.ToString(); }
        }

        public string SampleRate
        {
            // Appends the unit to the raw value, so a rate of 48000 reads "48000 Hz".
            get { return audio.SampleRate + " Hz"; }
        }

        public string Quality
        {
            get { return audio.Quality; }
        }

        public string Format
        {
            get
            {
                // The text comes from whatever type converter is registered for the format's type,
                // not from a direct ToString call.
                TypeConverter converter = TypeDescriptor.GetConverter(audio.Format);
                return converter.ConvertToString(audio.Format);
            }
        }
    }
}
