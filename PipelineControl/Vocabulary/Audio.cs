/*
 * Serializable audio settings: AudioPreview holds per-channel flags, AudioTrack ties a format to a
 * list of channel numbers, and Audio holds the stream format, channel count, sample rate and its
 * tracks. Setters for scalar values raise PropertyChanged only on a real change, and DocumentBase
 * re-raises changes of the Audio it owns with an "Audio." prefix.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public class AudioPreview : Element
    {
        public AudioPreview()
        {
        }

        [XmlElement("Channel", Namespace = "urn:obratia.net:soa:core")]
        public List<bool> Channels
        {
            get { return channels; }
            set
            {
                // List equality is by reference, so assigning the same instance raises nothing
                // while a new list with equal contents does; the notification carries the name
                // EnabledAudio.
                if (channels == null || !channels.Equals(value))
                {
                    channels = value;
                    OnPropertyChanged("EnabledAudio");
                }
            }
        }

        private List<bool> channels;
    }

    public class AudioTrack : Element
    {
        public AudioTrack()
        {
        }

        /// <summary>
        /// Excluded from XML, so after a reload it is empty until code fills it.
        /// </summary>
        [XmlIgnore]
        public List<AudioFormat> ValidAudioFormats
        {
            get {return validAudioFormats;}
            set {validAudioFormats = value;}
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public int[] Channels
        {
            get { return channels; }
            set { channels = value; }
        }

        public string Channel
        {
            // Requires Channels to be set. For channels {1, 2} the text is "ch 1,2" and an empty
            // array gives "ch "; having no setter, it is not written to XML.
            get { 
                string value = "ch ";
                for (int i=0; i<channels.Length; i++)
                {
                    if (i != 0)
                        value += ",";
                    value += channels[i];
                }
                return value; 
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public AudioFormat AudioFormat
        {
            get { return audioFormat; }
            set
            {
                if (audioFormat != value)
                {
                    audioFormat = value;
                    OnPropertyChanged("AudioFormat");
                }
            }
        }

        private int[] channels;
        private AudioFormat audioFormat;
        private List<AudioFormat> validAudioFormats;
    }

    public class Audio : Element
    {
        private List<AudioTrack> audioTracks;

        public Audio()
        {
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public AudioFormat Format
        {
            get { return audio; }
            set
            {
                if (audio != value)
                {
                    audio = value;
                    OnPropertyChanged("Format");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public int Channels
        {
            get { return channels; }
            set
            {
                if (channels != value)
                {
                    channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public List<AudioTrack> AudioTracks
        {
            get { return audioTracks; }
            // Unlike the other setters, raises no notification, so bindings do not see a replaced
            // track list.
            set
            {
                audioTracks = value;
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public int SampleRate
        {
            get { return sampleRate; }
            set
            {
                if (sampleRate != value)
                {
                    sampleRate = value;
                    OnPropertyChanged("SampleRate");
                }
            }
        }

        /// <summary>
        /// Defaults used when the XML omits an element: PcmSigned16, two channels, 48000 Hz.
        /// </summary>
        AudioFormat audio = AudioFormat.PcmSigned16;
        int channels = 2;
        int sampleRate = 48000;
    }
}
