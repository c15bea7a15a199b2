/*
 * Gathers what was identified about one media file: a format part, a video part, a meta part and a
 * list of audio tracks. Each part may be null except the audio list, which the constructor creates
 * empty. Only those four parts are serialized; every other property is computed on read from them
 * and carries XmlIgnore. The audio getters fold across tracks and skip any track whose field is
 * null, while the frame rate, size and sample rate getters fall back to fixed values when data is
 * absent.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(VideoSummary))]
    [KnownType(typeof(FormatSummary))]
    [KnownType(typeof(MetaSummary))]
    [KnownType(typeof(AudioSummary))]
    [XmlRoot("Summary", Namespace = NamespaceUris.Core)]
    public class Summary : Manifest
    {
        private FormatSummary format;
        private VideoSummary video;
        private MetaSummary meta;
        private ObservableCollection<AudioSummary> audios;

        public Summary()
        {
            // Goes through the setter, so it raises a change notice for Audio; the aggregate
            // getters below enumerate Audio without a null check and need it to stay non-null.
            Audio = new ObservableCollection<AudioSummary>();
        }

        /// <summary>
        /// The Format, Video and Meta setters raise no change notice; only Audio does.
        /// </summary>
        [XmlElement("Format", Namespace = NamespaceUris.Core)]
        [DataMember]
        public FormatSummary Format
        {
            get { return format; }
            set { format = value; }
        }

        [XmlElement("Video", Namespace = NamespaceUris.Core)]
        [DataMember]
        public VideoSummary Video
        {
            get { return video; }
            set { video = value; }
        }

        [DataMember]
        [XmlElement("Meta", Namespace = NamespaceUris.Core)]
        public MetaSummary Meta
        {
            get { return meta; }
            set { meta = value; }
        }

        [XmlElement("Audio", Namespace = NamespaceUris.Core)]
        [DataMember]
        public ObservableCollection<AudioSummary> Audio
        {
            get { return audios; }
            // Only a different collection instance counts as a change; adding or removing tracks
            // does not pass through here.
            set
            {
                if (audios == value)
                    return;

                audios = value;
                OnPropertyChanged("Audio");
            }
        }

        /// <summary>
        /// Sums Channels over tracks that have a value, e.g. tracks of 2, null and 6 channels give
        /// 8; no tracks give 0.
        /// </summary>
        [XmlIgnore]
        public Field<int> TotalAudioChannels
        {
            get
            {
                int channels = 0;

                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.Channels != null)
                        channels += audioEntry.Channels.Value;
                }

                Field<int> total = new Field<int>(channels);
                return total;
            }
        }

        /// <summary>
        /// Same fold as TotalAudioChannels, applied to Bitrate: tracks of 128000 and 64000 give
        /// 192000.
        /// </summary>
        [XmlIgnore]
        public Field<int> TotalAudioBitrate
        {
            get
            {
                int bitrate = 0;

                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.Bitrate != null)
                        bitrate += audioEntry.Bitrate.Value;
                }

                Field<int> total = new Field<int>(bitrate);
                return total;
            }
        }

        /// <summary>
        /// Largest non-null Samplerate, e.g. 44100 and 48000 give 48000; with no values the result
        /// is a Field holding 0, not null.
        /// </summary>
        [XmlIgnore]
        public Field<int> MaxAudioSampleRate
        {
            get
            {
                int max = 0;

                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.Samplerate != null)
                    {
                        if (audioEntry.Samplerate.Value > max)
                        {
                            max = audioEntry.Samplerate.Value;
                        }
                    }
                }

                Field<int> maximum = new Field<int>(max);
                return maximum;
            }
        }


        /// <summary>
        /// Returns the first non-null Codec object itself, not a copy, or null when no track has
        /// one; codecs on later tracks are ignored.
        /// </summary>
        [XmlIgnore]
        public Field<string> AudioCodec
        {
            get
            {
                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.Codec != null)
                        return audioEntry.Codec;
                }
                return null;
            }
        }


        /// <summary>
        /// Same maximum rule as MaxAudioSampleRate, applied to BitsPerSample.
        /// </summary>
        [XmlIgnore]
        public Field<int> MaxAudioBitsPerSample
        {
            get
            {
                int max = 0;

                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.BitsPerSample != null)
                    {
                        if (audioEntry.BitsPerSample.Value > max)
                        {
                            max = audioEntry.BitsPerSample.Value;
                        }
                    }
                }

                Field<int> maximum = new Field<int>(max);
                return maximum;
            }
        }

        [XmlIgnore]
        public Field<bool> IdentifySuccessful
        {
            get
            {
                // True if any part is present. HasAudio and this check test the contents of the
                // collection, so an empty Audio list does not count as present.
                bool result = false;

                if (this.audios != null && this.audios.Count > 0)
                    result = true;

                if (this.Meta != null)
                    result = true;

                if (this.Video != null)
                    result = true;

                if (this.Format != null)
                    result = true;

                Field<bool> success = new Field<bool>(result);
                return success;
            }
        }

        /// <summary>
        /// True only when Video is set; the Video object's own fields are not inspected.
        /// </summary>
        [XmlIgnore]
        public Field<bool> HasVideo
        {
            get
            {
                bool result = false;

                if (this.Video != null)
                    result = true;

                Field<bool> success = new Field<bool>(result);
                return success;
            }
        }

        /// <summary>
        /// Unlike the aggregates, this checks for a null collection, and an empty collection counts
        /// as no audio.
        /// </summary>
        [XmlIgnore]
        public Field<bool> HasAudio
        {
            get
            {
                bool result = false;

                if (this.audios != null && this.audios.Count > 0)
                    result = true;

                Field<bool> success = new Field<bool>(result);
                return success;
            }
        }

        /// <summary>
        /// Falls back to 29.97 when there is no video part or it lacks a frame rate, so callers
        /// always get a usable rate.
        /// </summary>
        [XmlIgnore]
        public double FrameRate
        {
            get
            {
                if (Video != null && Video.Framerate != null)
                    return Video.Framerate.Value;
                return 29.97;
            }
        }

        /// <summary>
        /// 0 stands for unknown here and in Height.
        /// </summary>
        [XmlIgnore]
        public int Width
        {
            get
            {
                if (Video != null && Video.Width != null)
                    return Video.Width.Value;
                return 0;
            }
        }

        [XmlIgnore]
        public int Height
        {
            get
            {
                if (Video != null && Video.Height != null)
                    return Video.Height.Value;
                return 0;
            }
        }

        /// <summary>
        /// The one rate shared by all tracks that report one, or 0 when none do or two disagree:
        /// 48000, null, 48000 gives 48000, and 48000 then 44100 gives 0. A reported 0 is treated as
        /// not yet seen, so 0 then 48000 gives 48000.
        /// </summary>
        [XmlIgnore]
        public int SampleRate
        {
            get
            {
                int sampleRate = 0;

                foreach (AudioSummary audioEntry in this.Audio)
                {
                    if (audioEntry.Samplerate != null)
                    {
                        if (sampleRate == 0)
                        {
                            sampleRate = audioEntry.Samplerate.Value;
                        }
                        else if (sampleRate != audioEntry.Samplerate.Value)
                        {
                            //
                            // Non-consistent sample rates.
                            //
                            return 0;
                        }
                    }
                }

                return sampleRate;
            }
        }

        /// <summary>
        /// Plain int view of TotalAudioChannels.Value.
        /// </summary>
        [XmlIgnore]
        public int Channels
        {
            get { return TotalAudioChannels.Value; }
        }
    }
}
