/*
 * Holds the settings shared by pipeline documents and writes them with XmlSerializer. The document
 * owns an Audio, a Video and an observable clip collection and re-raises their changes as its own
 * PropertyChanged notifications prefixed "Audio.", "Video." or "Clip.", so a listener on the
 * document alone sees edits deep inside it. The Audio, Video and Clips setters move subscriptions
 * to whatever instances they install, and hookedClips records which clips carry a handler so a
 * Reset of the collection can release them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;
using System.Collections.ObjectModel;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public abstract class DocumentBase : Document
    {
        /// <summary>
        /// Builds the owned objects and hooks them at once, so forwarding works before any setter
        /// replaces them.
        /// </summary>
        public DocumentBase()
        {
            audio = new Audio();
            audio.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(audio_PropertyChanged);

            video = new Video();
            video.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(video_PropertyChanged);

            clips = new ObservableCollection<ClipBase>();
            clips.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(clips_CollectionChanged);
        }

        /// <summary>
        /// Detaches each handler the document attached: on audio, video, every clip in the current
        /// collection and the collection itself.
        /// </summary>
        ~DocumentBase()
        {
            audio.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(audio_PropertyChanged);
            video.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(video_PropertyChanged);

            foreach (ClipBase clip in clips)
            {
                clip.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
            }
            clips.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(clips_CollectionChanged);

        }

        public override void Serialize(XmlWriter writer)
        {
            // Uses the runtime type, so a derived document such as ControlledPlayoutDocument is
            // written with its own root element and properties; a new serializer with the core
            // namespace as default is built on each call.
            System.Type type = this.GetType();
            XmlSerializer serializer = new XmlSerializer(type, "urn:obratia.net:soa:core");
            serializer.Serialize(writer, this);
        }

        /// <summary>
        /// Keeps one handler on each clip in the collection. Add and Insert hook NewItems, Remove
        /// unhooks OldItems and Replace does both; a Move lists the same clip in both, so it is
        /// hooked once more and unhooked once, leaving its handler count unchanged.
        /// </summary>
        void clips_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if( e.NewItems != null && e.NewItems.Count > 0 )
            {
                foreach (ClipBase clip in e.NewItems)
                {
                    clip.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                }
            }
            // A Reset, as from Clear, carries no OldItems, so the clips recorded before it are
            // released and the current ones are hooked again.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                foreach (ClipBase clip in hookedClips)
                {
                    clip.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                }
                // After Clear the collection is empty, so this loop hooks nothing and only the
                // release above has effect.
                foreach (ClipBase clip in clips)
                {
                    clip.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                }
            }
            if( e.OldItems != null && e.OldItems.Count > 0 )
            {
                foreach (ClipBase clip in e.OldItems)
                {
                    clip.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                }
            }
            // The snapshot must follow every change so the next Reset knows which clips still hold
            // a handler.
            hookedClips = new List<ClipBase>(clips);
            OnPropertyChanged("Clips");
        }
        /// <summary>
        /// Every clip reports under the same "Clip." prefix, so the name alone does not tell which
        /// clip changed.
        /// </summary>
        void clip_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Clip." + e.PropertyName );
        }
        /// <summary>
        /// For example, Audio.SampleRate changing to 44100 raises "Audio.SampleRate" on the
        /// document.
        /// </summary>
        void audio_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Audio." + e.PropertyName );
        }
        void video_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Video." + e.PropertyName );
        }

        [XmlElement("Clip", Namespace = "urn:obratia.net:soa:core")]
        public ObservableCollection<ClipBase> Clips
        {
            get { return clips; }
            set
            {
                // ObservableCollection equality is by reference, so assigning the current instance
                // does nothing; the value must not be null, since its clips are enumerated below.
                if (clips == null || !clips.Equals(value))
                {

                    // The old collection and its clips are released before the swap, so no handler
                    // stays on a collection the document no longer exposes.
                    if (clips != null)
                    {
                        foreach (ClipBase clip in clips)
                        {
                            clip.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                        }
                        clips.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(clips_CollectionChanged);
                    }
                    clips = value;
                    foreach (ClipBase clip in clips)
                    {
                        clip.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(clip_PropertyChanged);
                    }
                    clips.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(clips_CollectionChanged);
                    // Resets the snapshot to the clips just hooked in the new collection.
                    hookedClips = new List<ClipBase>(clips);
                    OnPropertyChanged("Clips");
                }
            }
        }

        [XmlElement("DefaultLabels", Namespace = "urn:obratia.net:soa:core")]
        public List<Label> DefaultLabels
        {
            get { return defaultLabels; }
            set
            {
                // List equality is by reference, so only a different list instance raises
                // DefaultLabels.
                if (defaultLabels == null || !defaultLabels.Equals(value))
                {
                    defaultLabels = value;
                    OnPropertyChanged("DefaultLabels");
                }
            }
        }

        [XmlAttribute("version", Namespace = "urn:obratia.net:soa:core")]
        public string Version
        {
            get { return version.ToString(); }
            set
            {
                // Text is parsed by the Version constructor, so "1.0" or "2.3.1" is accepted while
                // null or malformed text throws; the getter returns the parsed value's ToString.
                if (version == null || !version.Equals(value))
                {
                    version = new Version(value);
                    OnPropertyChanged("Version");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public DocumentPrivate Private
        {
            get { return privates; }
            set { privates = value; }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Service Service
        {
            get { return service; }
            set
            {
                if (service == null || !service.Equals(value))
                {
                    service = value;
                    OnPropertyChanged("Service");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Obratia.Soa.Pipeline.TimeBase TimeBase
        {
            get { return timebase; }
            set
            {
                // Only a value that differs by TimeBase's Equals raises TimeBase.
                if (!timebase.Equals(value))
                {
                    timebase = value;
                    OnPropertyChanged("TimeBase");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public bool AutoActivate
        {
            get { return isAutoActivate; }
            set
            {
                if (isAutoActivate != value)
                {
                    isAutoActivate = value;
                    OnPropertyChanged("AutoActivate");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public bool EnableVideoPreview
        {
            get { return enableVideoPreview; }
            set
            {
                if (enableVideoPreview != value)
                {
                    enableVideoPreview = value;
                    OnPropertyChanged("EnableVideoPreview");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public bool EnableAudioPreview
        {
            get { return enableAudioPreview; }
            set
            {
                if (enableAudioPreview != value)
                {
                    enableAudioPreview = value;
                    OnPropertyChanged("EnableAudioPreview");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public bool EnableDiagnosticMonitor
        {
            get { return enableDiagnosticMonitor; }
            set
            {
                if (enableDiagnosticMonitor != value)
                {
                    enableDiagnosticMonitor = value;
                    OnPropertyChanged("EnableDiagnosticMonitor");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public bool EnableStatusMonitor
        {
            get { return enableStatusMonitor; }
            set
            {
                if (enableStatusMonitor != value)
                {
                    enableStatusMonitor = value;
                    OnPropertyChanged("EnableStatusMonitor");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public uint HandleLength
        {
            get { return handleLength; }
            set
            {
                if (handleLength != value)
                {
                    handleLength = value;
                    OnPropertyChanged("HandleLength");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Publish Publish
        {
            get { return publish; }
            set
            {
                // Raises Publish on every assignment, even of the same instance; Container below
                // behaves the same way.
                publish = value;
                OnPropertyChanged("Publish");
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Obratia.Soa.Vocabulary.Container Container
        {
            get { return container; }
            set
            {
                container = value;
                OnPropertyChanged("Container");
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Audio Audio
        {
            get { return audio; }
            set
            {
                // The new Audio must not be null, as the handler is attached to it; a value equal
                // to the current one keeps the existing subscription and raises nothing.
                if (audio == null || !audio.Equals(value))
                {
                    if (audio != null)
                    {
                        audio.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(audio_PropertyChanged);
                    }
                    audio = value;
                    audio.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(audio_PropertyChanged);
                    OnPropertyChanged("Audio");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Video Video
        {
            get { return video; }
            set
            {
                // Same rules as Audio: non-null value, old handler released first, equal value
                // ignored.
                if (video == null || !video.Equals(value))
                {
                    if (video != null)
                    {
                        video.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(video_PropertyChanged);
                    }
                    video = value;
                    video.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(video_PropertyChanged);
                    OnPropertyChanged("Video");
                }
            }
        }

        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public AudioPreview AudioPreview
        {
            get { return audioPreview; }
            set
            {
                // Unlike Audio and Video, no handler is attached, so changes inside AudioPreview
                // are not re-raised by the document.
                if (audioPreview != value)
                {
                    audioPreview = value;
                    OnPropertyChanged("AudioPreview");
                }
            }
        }

        DocumentPrivate privates;
        Service service;
        Obratia.Soa.Pipeline.TimeBase timebase;
        Publish publish;
        Obratia.Soa.Vocabulary.Container container;
        Video video;
        Audio audio;
        uint handleLength = 0;
        bool isAutoActivate = false;
        bool enableDiagnosticMonitor = false;
        ObservableCollection<ClipBase> clips;
        /// <summary>
        /// Clips carrying the document's handler as of the last change; read only by the Reset
        /// branch.
        /// </summary>
        List<ClipBase> hookedClips = new List<ClipBase>();
        /// <summary>
        /// Default written as the version attribute when none was read.
        /// </summary>
        Version version = new Version("1.0");
        bool enableVideoPreview = true;
        bool enableAudioPreview = true;
        bool enableStatusMonitor = true;
        List<Label> defaultLabels = new List<Label>();
        List<bool> enabledAudio = new List<bool>();
        AudioPreview audioPreview = new AudioPreview();
     
    }
}
