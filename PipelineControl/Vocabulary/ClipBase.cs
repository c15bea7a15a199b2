/*
 * Defines the clip model that the pipeline writes and reads with XmlSerializer in the core
 * namespace, plus a small private part that holds a color. Each settable property keeps a backing
 * field and calls OnPropertyChanged, mostly only when the value changes. Derived views also raise
 * the names of the values they feed: the title is kept both as plain text and as a token document,
 * with Title, LegacyTitle and TokenizedTitle updated together, and Path reads and rewrites the
 * first file of Media. Writer progress is clamped to receiver progress when it is set, and
 * runtime-only values are marked XmlIgnore so they are not persisted.
 */
using System;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Media;
using System.Collections.Generic;
using Obratia.Soa.Vocabulary;
using System.Xml.Serialization;
using System.Xml;
using Obratia.Soa.Vocabulary.Tokens;
using Obratia.Soa.Application.Pipeline.Extensions;
using File=Obratia.Soa.Vocabulary.File;
using Document=Obratia.Soa.Vocabulary.Document;
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    /// <summary>
    /// Per-clip private data; its Color setter stores the value without calling OnPropertyChanged.
    /// </summary>
    public class ClipPrivate : Element
    {
        public ClipPrivate()
        {
        }

        ClipColors color;
        public ClipColors Color
        {
            get { return color; }
            set { color = value; }
        }
    }

	/// <summary>
	/// XmlInclude lets XmlSerializer accept a ScheduleClip wherever a ClipBase is declared.
	/// </summary>
	[XmlInclude(typeof(ScheduleClip))]
	public class ClipBase : Element
	{
		public ClipBase()
		{
            // XmlSerializer calls this constructor before it assigns elements, so a stored
            // CreationDateTime replaces this local time and a document without one keeps the load
            // time.
            creationDateTime = System.DateTime.Now;
		}

        ClipPrivate priv = new ClipPrivate();
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public ClipPrivate Private
        {
            get { return priv; }
            set { priv = value; }
        }

        string title;
        /// <summary>
        /// Persisted under the element name Title. The setter also raises Title because the Title
        /// getter reads this value.
        /// </summary>
        [XmlElement("Title", Namespace="urn:obratia.net:soa:core"), Obsolete()]
        public string LegacyTitle
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                    OnPropertyChanged("LegacyTitle");
                }
            }
        }

        TokensDocument tokenizedTitle;
        [XmlElement("TokenizedTitle")]
        public TokensDocument TokenizedTitle
        {
            get
            {
                // Lazily wraps a non-empty plain title in a document holding a single Literal
                // token and caches it, so later reads return that same document. For example, the
                // title "News" becomes one Literal whose Value is "News".
                if ((tokenizedTitle == null) && !String.IsNullOrEmpty(title))
                {
                    tokenizedTitle = new TokensDocument();
                    tokenizedTitle.Tokens.Add(new Literal { Value = title });
                }

                return tokenizedTitle;
            }
            set
            {
                if (tokenizedTitle != value)
                {
                    tokenizedTitle = value;
                    // Goes through the LegacyTitle property so the flattened text raises its own
                    // notifications when it changes.
                    LegacyTitle = tokenizedTitle.FlattenTokens();

                    OnPropertyChanged("TokenizedTitle");
                    OnPropertyChanged("Title");
                    OnPropertyChanged("LegacyTitle");
                }
            }
        }

        [XmlIgnore]
        public string Title
        {
            get
            {
                String title = String.Empty;
                // A non-empty plain title makes TokenizedTitle build a document, so this branch is
                // reached only when the plain title is empty. Otherwise the result is the
                // serialized token document, or empty when there is neither.
                if ((LegacyTitle != null) && (TokenizedTitle == null))
                {
                    title = LegacyTitle;
                }
                else if (TokenizedTitle != null)
                {
                    title = TokenizedTitle.Serialize();
                }

                return title;
            }
            set
            {
                // Treats the incoming string as a serialized TokensDocument. Any exception, or a
                // result that is not a TokensDocument, leaves tokenizedTitle null.
                try
                {
                    tokenizedTitle = Document.Deserialize(typeof(TokensDocument), value) as TokensDocument;
                    LegacyTitle = tokenizedTitle.FlattenTokens();
                }
                catch (Exception)
                {
                    tokenizedTitle = null;
                }

                if (tokenizedTitle == null)
                {
                    // Falling back to the raw string means the next TokenizedTitle read wraps it
                    // in a Literal. This assignment bypasses LegacyTitle's own notifications,
                    // which is why all three names are raised below, even when nothing changed.
                    title = value;
                }
                
                OnPropertyChanged("TokenizedTitle");
                OnPropertyChanged("Title");
                OnPropertyChanged("LegacyTitle");
            }
        }

        [XmlIgnore]
        public string Path
        {
            get
            {
                string result = string.Empty;
                // Only the first file counts. With no files, or a first file whose location has no
                // value, the result is empty.
                if (Media.Files.Count > 0)
                {
                    UriField location = Media.Files[0].Location;
                    if (location.Value != null)
                    {
                        result = location.Value.ToWindowsPath();
                    }
                }
            
                return result;
            }
            set
            {
                // Compares against AbsolutePath, which is percent-escaped. A value containing
                // spaces therefore never matches, and the file list is always replaced.
                string originalFile = (Media.Files.Count > 0 && Media.Files[0].Location.Value != null) ? Media.Files[0].Location.Value.AbsolutePath : string.Empty;
                if (originalFile != value)
                {
                    string s = "file://" + value;
                    Uri uri = new Uri(s);

                    // We only have one file for now.
                    File f = new File()
                    {
                        Name = new BindableField<string>(System.IO.Path.GetFileNameWithoutExtension(value)),
                        Location = new UriField(new Uri(uri.AbsoluteUri))
                    };

                    // Clearing first leaves exactly one file in Media.
                    Media.Files.Clear();
                    Media.Files.Add(f);

                    OnPropertyChanged("Path");
                }
            }
        }

        [XmlIgnore]
        public bool IsPlayingOut
        {
            // Runtime-only playout flag, never serialized. Its backing field is declared at the
            // end of the class.
            get { return isPlayingOut; }
            set 
            {
                if (isPlayingOut != value)
                {
                    isPlayingOut = value;
                    OnPropertyChanged("IsPlayingOut");
                }
            }
        }

		string tape;
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
		public string Tape
		{
			get { return tape; }
			set
			{
				if (tape != value)
				{
					tape = value;
					OnPropertyChanged("Tape");
				}
			}
		}

		Field<TimeCode> start;
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
		public Field<TimeCode> Start
		{
			get { return start; }
            set
            {
                // Changes are detected on the wrapped values, not on the Field instances, so a new
                // Field with an equal value is discarded silently. Once start is set, a null
                // argument throws on value.Value. The End, MarkIn, MarkOut and State setters
                // follow the same rule.
                if ((start == null) || !start.Value.Equals(value.Value))
                {
                    start = value;
                    OnPropertyChanged("Start");
                }
            }
		}
		
		Field<TimeCode> end;
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
		public Field<TimeCode> End
		{
			get { return end; }
			set
			{
                if (end == null || end.Value != value.Value)
                {
                    end = value;
                    OnPropertyChanged("End");
                }
			}
		}

        Field<TimeCode> markIn;
        /// <summary>
        /// MarkIn and MarkOut are kept only in memory, unlike Start and End.
        /// </summary>
        [XmlIgnore]
        public Field<TimeCode> MarkIn
        {
            get { return markIn; }
            set
            {
                if (markIn == null || markIn.Value != value.Value)
                {
                    markIn = value;
                    OnPropertyChanged("MarkIn");
                }
            }
        }

        Field<TimeCode> markOut;
        [XmlIgnore]
        public Field<TimeCode> MarkOut
        {
            get { return markOut; }
            set
            {
                if (markOut == null || markOut.Value != value.Value)
                {
                    markOut = value;
                    OnPropertyChanged("MarkOut");
                }
            }
        }

        Obratia.Soa.Vocabulary.Media media = new Obratia.Soa.Vocabulary.Media();
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Vocabulary.Media Media
        {
            get { return media; }
            set
            {
                // Raises Path because Path is computed from the files of Media.
                if (this.media != value)
                {
                    media = value;
                    OnPropertyChanged("Path");
                }
            }
        }

        List<Label> labels = new List<Label>();
        [XmlElement("Label", Namespace="urn:obratia.net:soa:core")]
        public List<Label> Labels
        {
            get 
            {
                return labels;
            }
            // Replaces the list without calling OnPropertyChanged.
            set
            {
                labels = value;
            }
        }

		/// <summary>
		/// Starts as Waiting, so a new clip always has a non-null State.
		/// </summary>
		Field<ClipState> state = new Field<ClipState>(ClipState.Waiting);
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
		public Field<ClipState> State
		{
			get { return state; }
			set
			{
                if ((state == null) || !state.Value.Equals(value.Value))
                {
					state = value;
					OnPropertyChanged("State");
				}
			}
		}

        string lastError;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public string LastError
        {
            get { return lastError; }
            set
            {
                if (lastError != value)
                {
                    lastError = value;
                    OnPropertyChanged("LastError");
                }
            }
        }

        DateTime creationDateTime;
        [XmlElement(Namespace="urn:obratia.net:soa:core")]
        public DateTime CreationDateTime
        {
            get { return creationDateTime; }
            set { creationDateTime = value; }
        }
        
        long writerProgress;
        [XmlIgnore]
        public long WriterProgress
        {
            get { return writerProgress; }
            set
            {
                // Caps writer progress at the current receiver progress. For example, with
                // receiver 500, setting 800 stores 500. Lowering ReceiverProgress later does not
                // pull this value down, so set receiver progress first.
                var temp = Math.Min(receiverProgress, value);

                if (writerProgress != temp)
                {
                    writerProgress = temp;

                    OnPropertyChanged("WriterProgress");
                }
            }
        }

        long receiverProgress;
        [XmlIgnore]
        public long ReceiverProgress
        {
            get { return receiverProgress; }
            set
            {
                if (receiverProgress != value)
                {
                    receiverProgress = value;

                    OnPropertyChanged("ReceiverProgress");
                }
            }
        }

        byte[] thumbNail;
        [XmlElement(Namespace = "urn:obratia.net:soa:core", DataType = "base64Binary")]
        public byte[] Thumbnail
        {
            get { return thumbNail; }
            set
            {
                byte[] temp = value;
                // An empty array is stored as null, so an empty thumbnail and no thumbnail read
                // back the same. Notification is raised on every assignment.
                if (temp != null && temp.Length == 0)
                {
                    temp = null;
                }

                thumbNail = temp;

                OnPropertyChanged("Thumbnail");
            }
        }

        bool isPlayingOut;
	}
}
