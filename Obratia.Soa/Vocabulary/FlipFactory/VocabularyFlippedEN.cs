using System;
using System.Windows.Media;
using Obratia.Soa.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Linq;

#pragma warning disable 0612

namespace Obratia.Soa.Vocabulary.FlipFactory
{
    /// <summary>
    /// Writes the root as a bare "filters" element with no namespace, to match the graphics
    /// template file format.
    /// </summary>
    [XmlRoot("filters", Namespace = "")]
	public class GraphicsFactoryTemplate : Document
	{
        private List<Variable> variables;

        public GraphicsFactoryTemplate()
		{
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding its
            // default xsi/xsd namespace declarations to the output.
            Xmlns = new XmlSerializerNamespaces();
            Xmlns.Add(string.Empty, string.Empty);
            variables = new List<Variable>();
		}

        [XmlElement("variable", Namespace = "")]
        public List<Variable> Variables
        {
            get
            {
                return variables;
            }

            set
            {
                variables = value;
            }
        }

        /// <summary>
        /// This is built fresh from the variables on every read. Edits made to the returned
        /// collection are never written back to Variables. Every read also creates new parameter
        /// identifiers. One unsupported variable type makes the whole read throw.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Parameter> Parameters
        {
            get
            {
                ObservableCollection<Parameter> collectionParameters
                    = new ObservableCollection<Parameter>();
                Parameter parameter;

                // Parameters keep the order of the variables in the file.
                foreach (Variable var in variables)
                {
                    parameter = var.ToParameter();
                    collectionParameters.Add(parameter);
                }

                return collectionParameters;
            }
        }     
	}

    /// <summary>
    /// One typed variable from a graphics template. All four attributes are kept as raw strings and
    /// only get a type in ToParameter.
    /// </summary>
    public sealed class Variable : Element
    {
        private string identifier = string.Empty;
        private string name = string.Empty;
        private string value = string.Empty;
        private string type = string.Empty;

        public Variable()
        {
        }

        [XmlAttribute("ID", Namespace = "")]
        public string Identifier
        {
            get
            {
                return identifier;
            }

            set
            {
                identifier = value;
            }
        }

        [XmlAttribute("Name", Namespace = "")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [XmlAttribute("Value", Namespace = "")]
        public string Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
            }
        }

        [XmlAttribute("Type", Namespace = "")]
        public string VariableType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Converts the raw Type/Value strings into a typed Parameter. Type names are matched
        /// ignoring case under the current culture. Any type not listed throws
        /// NotSupportedException. Parsing failures from int.Parse, TimeCode.Parse or the Uri
        /// constructor also throw, so a bad value surfaces here.
        /// </summary>
        public Parameter ToParameter()
        {
            // This starting value applies to no branch on its own: each supported type sets it,
            // and every other type throws.
            Type typeOfValue = typeof(int);
            object value = null;
            EditorType editor = EditorType.Default;

            if (type.Equals("VARIABLE_STRING", StringComparison.CurrentCultureIgnoreCase))
            {
                typeOfValue = typeof(string);
                value = this.value;
            }
            else if (type.Equals("VARIABLE_TIMECODE", StringComparison.CurrentCultureIgnoreCase))
            {
                typeOfValue = typeof(TimeCode);

                // An empty timecode falls back to the TimeCode.NtscNonDropFrame value rather than
                // failing to parse.
                if (!string.IsNullOrEmpty(this.value))
                {
                    value = TimeCode.Parse(this.value);
                }
                else
                {
                    value = TimeCode.NtscNonDropFrame;
                }
             }
            else if (type.Equals("VARIABLE_NUMBER", StringComparison.CurrentCultureIgnoreCase))
            {
                typeOfValue = typeof(int);

                // An empty number becomes 0. Non-numeric text, or a value outside the Int32 range,
                // throws from int.Parse.
                if (!string.IsNullOrEmpty(this.value))
                {
                    value = int.Parse(this.value);
                }
                else
                {
                    value = 0;
                }
            }
            else if (type.Equals("VARIABLE_FILENAME", StringComparison.CurrentCultureIgnoreCase))
            {
                typeOfValue = typeof(Uri);

                // An empty filename leaves the value null while the type stays Uri. A non-empty
                // value must form an absolute URI, or the Uri constructor throws.
                if (!string.IsNullOrEmpty(this.value))
                {
                    value = new Uri(this.value);
                }

                // A filename parameter is edited with a file browser rather than the default
                // editor.
                editor = EditorType.FileBrowser;
            }
            else if (type.Equals("VARIABLE_COLOR", StringComparison.CurrentCultureIgnoreCase))
            {
                // Note: There is not a Soa.Color type.
                typeOfValue = typeof(Color);

                // Parsing uses the invariant culture, so the color text reads the same whatever
                // the machine locale.
                TypeConverter converter = TypeDescriptor.GetConverter(typeOfValue);
                value = converter.ConvertFromString(
                    null,
                    System.Globalization.CultureInfo.InvariantCulture,
                    this.value);
            }
            else
            {
                throw new NotSupportedException("The graphics factory variable type is not supported.");
            }

            // A new Guid is made on each call, so converting the same variable twice gives two
            // parameters with different identifiers. The variable's ID becomes the parameter Name,
            // and its Name becomes the Description.
            Parameter parameter = new Parameter(Guid.NewGuid(), typeOfValue, true)
            {
                Name = Identifier,
                Description = Name,
                Value = value,
                Editor = editor
            };

            return parameter;
        }
    }

    /// <summary>
    /// Root of a playlist file: the files referenced, plus one edit list that orders in/out ranges
    /// over them.
    /// </summary>
    [XmlRoot("VantagePlayList", Namespace = "")]
    public class PlayList : Document
    {
        private List<PlayListFile> files;
        private PlaylistEdl playlistEdl;
        private string name = string.Empty;

        public PlayList()
        {
            Xmlns = new XmlSerializerNamespaces();
            Xmlns.Add(string.Empty, string.Empty);
            files = new List<PlayListFile>();
            playlistEdl = new PlaylistEdl();
        }

        [XmlElement("Name", Namespace = "")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [XmlElement("File", Namespace = "")]
        public List<PlayListFile> Files
        {
            get
            {
                return files;
            }

            set
            {
                files = value;
            }
        }

        [XmlElement("EDL", Namespace = "")]
        public PlaylistEdl PlayListEdl
        {
            get
            {
                return playlistEdl;
            }

            set
            {
                playlistEdl = value;
            }
        }

        /// <summary>
        /// Appends a file edit. A file is listed only once, matched by exact, case-sensitive
        /// LocalPath. Repeat edits on the same path reuse its uuid. Only the LocalPath of the Uri
        /// is stored.
        /// </summary>
        public void AddNewFileEditEntry(Uri pathToFile, TimeCode timeCodeIn, TimeCode timeCodeOut)
        {
            string stringPath = pathToFile.LocalPath;
            // Matching is on the string path only, so two spellings of the same file, such as a
            // difference in case, become two entries.
            PlayListFile targetFile = Files.FirstOrDefault(f => f.Path == stringPath);

            if (targetFile == null)
            {
                targetFile = new PlayListFile();
                targetFile.Path = stringPath;
                targetFile.Identifier = Guid.NewGuid();
                Files.Add(targetFile);
            }

            // The edit points at the file through its uuid text, not its path.
            Edit edit = new Edit(timeCodeIn, timeCodeOut, targetFile.Identifier.ToString());
            // Sequence is the edit count before the add, so sequences are zero-based in insertion
            // order. With two edits already present, the new one gets sequence 2.
            edit.Sequence = playlistEdl.Edits.Count;
            edit.EditType = EditType.File;
            playlistEdl.Edits.Add(edit);
        }

        public void AddNewFillEditEntry(TimeCode timeCodeIn, TimeCode timeCodeOut)
        {
            // A fill edit refers to no file, so its file reference stays null.
            Edit edit = new Edit(timeCodeIn, timeCodeOut, null);
            // Fill and file edits share one sequence counter, so they interleave in call order.
            edit.Sequence = playlistEdl.Edits.Count;
            edit.EditType = EditType.Fill;
            playlistEdl.Edits.Add(edit);
        }
    }

    public class PlaylistEdl : Element
    {
        private List<Edit> edits;

        public PlaylistEdl()
        {
            edits = new List<Edit>();
        }

        [XmlElement("Edit", Namespace = "")]
        public List<Edit> Edits
        {
            get
            {
                return edits;
            }

            set
            {
                edits = value;
            }
        }

        /// <summary>
        /// Adds an edit with no sequence or type set, so those stay at 0 and the EditType default.
        /// Only the methods on PlayList number edits.
        /// </summary>
        public void AddEdit(TimeCode timeCodeIn, TimeCode timeCodeOut, string fileReference)
        {
            Edits.Add(new Edit(timeCodeIn, timeCodeOut, fileReference));
        }
    }

    /// <summary>
    /// One in/out range in a playlist. Each end is stored twice: as timecode text and as a total
    /// frame count.
    /// </summary>
    public sealed class Edit : Element
    {
        private string timeCodeIn = string.Empty;
        private string timeCodeOut = string.Empty;
        private EditType editType;
        private int sequence;
        private int markIn;
        private int markOut;
        private string fileReference;

        public Edit()
        {
        }

        /// <summary>
        /// The frame counts are taken from the same TimeCode values as the strings, so
        /// markin/markout agree with timecode_in/timecode_out only while both are set through this
        /// constructor.
        /// </summary>
        public Edit(TimeCode timecodeIn, TimeCode timeCodeOut, string fileReference)
        {
            timeCodeIn = timecodeIn.ToString();
            markIn = timecodeIn.TotalFrames;
            this.timeCodeOut = timeCodeOut.ToString();
            markOut = timeCodeOut.TotalFrames;
            this.fileReference = fileReference;
        }

        [XmlAttribute("type", Namespace = "")]
        public EditType EditType
        {
            get
            {
                return editType;
            }

            set
            {
                editType = value;
            }
        }

        [XmlAttribute("sequence", Namespace = "")]
        public int Sequence
        {
            get
            {
                return sequence;
            }

            set
            {
                sequence = value;
            }
        }

        [XmlAttribute("timecode_in", Namespace = "")]
        public string TimeCodeIn
        {
            get
            {
                return timeCodeIn;
            }

            set
            {
                timeCodeIn = value;
            }
        }

        [XmlAttribute("timecode_out", Namespace = "")]
        public string TimeCodeOut
        {
            get
            {
                return timeCodeOut;
            }

            set
            {
                timeCodeOut = value;
            }
        }

        [XmlAttribute("markin", Namespace = "")]
        public int MarkIn
        {
            get
            {
                return markIn;
            }

            set
            {
                markIn = value;
            }
        }

        [XmlAttribute("markout", Namespace = "")]
        public int MarkOut
        {
            get
            {
                return markOut;
            }

            set
            {
                markOut = value;
            }
        }

        [XmlAttribute("file", Namespace = "")]
        public string FileReference
        {
            get
            {
                return fileReference;
            }

            set
            {
                fileReference = value;
            }
        }
    }

    public sealed class PlayListFile : Element
    {
        private Guid identifier = Guid.Empty;
        private string path = string.Empty;

        public PlayListFile()
        {
        }

        [XmlAttribute("uuid", Namespace = "")]
        public Guid Identifier
        {
            get
            {
                return identifier;
            }

            set
            {
                identifier = value;
            }
        }

        [XmlAttribute("path", Namespace = "")]
        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                path = value;
            }
        }
    }
}

namespace Obratia.Soa.Vocabulary
{
    #region Generate
    /// <summary>
    /// Represents a Generate action, which may be included as part of a Policy.
    /// </summary>
    [Serializable]
    [XmlRoot("Generate", Namespace = "urn:obratia.net:soa:core")]
    public class Generate : Unique, ISoaBindablePropertyMap
    {
        #region member variables

        private Condition condition;
        private bool enabled;
        private TypeCode conditionType;
        private string description;
        private string name;
        private string map;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Generate"/> class.
        /// </summary>
        public Generate()
        {
        }

        /// <summary>
        /// Gets or sets condition that will be set to true
        /// if all of the Generate sub-elements are true.
        /// </summary>
        /// <value>A <see cref="Condition"/> instance.</value>
        [XmlElement("Condition", Namespace = "urn:obratia.net:soa:core")]
        public Condition Condition
        {
            get
            {
                return condition;
            }

            set
            {
                if (condition == value)
                {
                    return;
                }

                condition = value;
                OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether the generate action is enabled.
        /// </summary>
        /// <remarks>
        /// If the Generate action is disabled, it
        /// should not be evaluated when its containing Policy is evaluated.
        /// </remarks>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [XmlAttribute("enabled", Namespace = "urn:obratia.net:soa:core")]
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                if (enabled == value)
                {
                    return;
                }

                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of the Generate, will
        /// correspond to primitive .NET types such as TypeCode.Integer and
        /// TypeCode.Boolean.
        /// </summary>
        /// <value>A <see cref="TypeCode"/> value.</value>
        [XmlAttribute("type", Namespace = "urn:obratia.net:soa:core")]
        public virtual TypeCode TypeCode
        {
            get
            {
                return conditionType;
            }

            set
            {
                if (conditionType == value)
                {
                    return;
                }

                conditionType = value;
                OnPropertyChanged("TypeCode");
            }
        }

        /// <summary>
        /// Gets or sets a description.
        /// </summary>
        /// <value>A <see cref="string"/>.</value>
        [XmlAttribute("description", Namespace = "urn:obratia.net:soa:core")]
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                // The comparison ignores case, so a change only in letter case is dropped and
                // raises no notification.
                if (string.Compare(description, value, true) == 0)
                {
                    return;
                }

                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the name of the Generate.
        /// </summary>
        /// <value>A string value.</value>
        [XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // The comparison ignores case, so renaming that only changes letter case is
                // ignored.
                if (string.Compare(name, value, true) == 0)
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the mapping of the condition.
        /// </summary>
        /// <value>A <see cref="String"/> containing mapping of the condition.</value>
        /// <remarks>
        /// The Generate mapping is specified as an expression that is
        /// used to map values (such as timecodes) from the media
        /// domain to the workflow controller's domain.
        /// </remarks>
        [XmlAttribute("map", Namespace = "urn:obratia.net:soa:core")]
        public string Map
        {
            get
            {
                return map;
            }

            set
            {
                // The comparison ignores case. Unlike the other setters, this one raises no
                // PropertyChanged, so editors bound to Map are not told of changes.
                if (string.Compare(map, value, true) == 0)
                {
                    return;
                }

                map = value;
            }
        }

    }
    #endregion

    #region GenerateList
    /// <summary>
    /// Represents a list of Generate instances
    /// which may be included as part of an instance of the Action class.
    /// </summary>
    [Serializable]
    public class GenerateList : UniqueList<Generate>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateList"/> class.
        /// </summary>
        public GenerateList()
        {
        }
    }
    #endregion

    #region Grouping
    /// <summary>
    /// A grouping is a collection of parameters that may be bound
    /// to an action during the negotiation process.
    /// </summary>
    [Serializable]
    [XmlRoot("Grouping", Namespace = "urn:obratia.net:soa:core")]
    public class Grouping : Unique
    {
        #region member variables

        private string name;
        private string description;

        private ObservableCollection<Parameter> parameters;
        /// <summary>
        /// A new grouping counts as descriptive only until Any is set to false.
        /// </summary>
        private bool any = true;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Grouping"/> class.
        /// </summary>
        public Grouping()
        {
            Parameters = new ObservableCollection<Parameter>();
        }

        /// <summary>
        /// Initializes a new instance of the Grouping class.
        /// </summary>
        /// <param name="name">The grouping name.</param>
        /// <param name="description">The grouping description.</param>
        /// <param name="identifier">The grouping identifier.</param>
        public Grouping(string name, string description, Guid identifier) : base(identifier)
        {
            // Going through the property setters here raises PropertyChanged during construction.
            Name = name;
            Description = description;

            // Assigning through the setter hooks CollectionChanged on the new collection.
            Parameters = new ObservableCollection<Parameter>();
        }

        /// <summary>
        /// Gets or sets the grouping name.
        /// </summary>
        /// <value>A <see cref="String"/>.</value>
        [XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get { return name; }

            set
            {
                // The comparison ignores case, so a case-only rename is ignored.
                if (string.Compare(name, value, true) == 0)
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the grouping description.
        /// </summary>
        /// <value>A <see cref="String"/>.</value>
        [XmlAttribute("description", Namespace = "urn:obratia.net:soa:core")]
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                // The comparison ignores case, so a case-only change is ignored.
                if (string.Compare(description, value, true) == 0)
                {
                    return;
                }

                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grouping is descriptive only 
        /// (in this case, groupings are used to visually organize parameters that represent multiple
        /// actions, across which there are no obvious groupings).
        /// </summary>
        [XmlAttribute("any", Namespace = "urn:obratia.net:soa:core")]
        public bool Any
        {
            get
            {
                return any;
            }

            set
            {
                if (any == value)
                {
                    return;
                }

                any = value;
                OnPropertyChanged("Any");
            }
        }

        /// <summary>
        /// Returns the enabled state of a named action from this group.
        /// </summary>
        /// <param name="name">The name of the action</param>
        /// <returns>True if the Action is enabled, otherwise false.</returns>
       public bool Enabled(string name)
        {
            // Looks up the first parameter with the exact name and reads its value as a bool. A
            // missing name throws from First. A null or non-bool value throws on the cast. A null
            // collection throws on the call. Every one of these is caught and reported as false.
            bool enabled = false;

            try
            {
                Parameter param = parameters.First(p => p.Name == name);
                if (param != null && (bool)param.Value)
                {
                    enabled = true;
                }
            }
            catch(Exception)
            {
                enabled = false;
            }

            return enabled;
        }

        /// <summary>
        /// Gets or sets the parameters that comprise the grouping.
        /// </summary>
        /// <value>A <see cref="List{T}"/> of Parameter objects.</value>
        [XmlElement("Parameter", Namespace = "urn:obratia.net:soa:core")]
        public ObservableCollection<Parameter> Parameters
        {
            get
            {
                return parameters;
            }

            set
            {
                // Assigning the same collection instance again does nothing, so the handler is not
                // attached twice to that instance.
                if (object.ReferenceEquals(parameters, value))
                {
                    return;
                }

                parameters = value;
                OnPropertyChanged("Parameters");
                if (parameters == null)
                {
                    return;
                }

                // Only items added after this point get a PropertyChanged hook. Parameters already
                // in the assigned collection raise nothing through the grouping when they change.
                parameters.CollectionChanged += ParametersCollectionChanged;
            }
        }

        /// <summary>
        /// Add a new parameter to the <see cref="Parameters"/> collection.
        /// </summary>
        /// <param name="name">
        /// The parameter name.
        /// </param>
        /// <param name="description">
        /// The parameter description.
        /// </param>
        /// <param name="identifier">
        /// The parameter identifier.
        /// </param>
        /// <param name="bindable">
        /// A value indicating whether the parameter should be bindable (usually false).
        /// </param>
        /// <returns>
        /// The new instance of the Parameter that was added.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if a parameter with the specified identifier already exists in the <see cref="Parameters"/> collection.
        /// </exception>
        public Parameter AddParameter(string name, string description, Guid identifier, bool bindable)
        {
            // Recreating the collection here also hooks its change events through the setter.
            if (Parameters == null)
            {
                Parameters = new ObservableCollection<Parameter>();
            }

            // Parameters added here are always boolean and start as true, which is what Enabled
            // reads.
            Parameter param = new Parameter(identifier, typeof(bool), bindable);
            param.Value = true; 
            param.Name = name;
            param.Description = description;

            // Duplicate detection goes through Parameter equality, and a match throws a bare
            // ArgumentException before anything is added.
            if (Parameters.Contains(param))
            {
                throw new ArgumentException();
            }

            Parameters.Add(param);

            return param;
        }

        /// <summary>
        /// Any add, remove or reset in the collection is reported as a change to Parameters. Only
        /// newly added items get hooked, and removed items keep their handler.
        /// </summary>
        private void ParametersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Parameters");

            if (e.NewItems != null)
            {
                foreach (Parameter parameter in e.NewItems)
                {
                    parameter.PropertyChanged += ParameterPropertyChanged;
                }
            }
        }

        private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Parameters");
        }

        /// <summary>
        /// Gets a parameter based on its index.
        /// </summary>
        /// <value>A <see cref="Parameter"/> instance.</value>
        [XmlIgnore]
        public Parameter this[int index]
        {
            get
            {
                // A null collection gives null for any index, even a negative one, before the
                // range check runs.
                if (parameters == null)
                {
                    return null;
                }

                if (index < 0 || index >= parameters.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }

                return parameters[index];
            }
        }

        /// <summary>
        /// Gets a parameter based on its identifier.
        /// </summary>
        /// <value>A <see cref="Parameter"/>.</value>
        [XmlIgnore]
        public Parameter this[Guid identifier]
        {
            get
            {
                if (parameters == null)
                {
                    return null;
                }

                // A match is decided by Parameter.Equals against the Guid itself, not by comparing
                // Identifier. The first match wins.
                foreach (Parameter p in parameters)
                {
                    if (p.Equals(identifier))
                    {
                        return p;
                    }
                }

                return null;
            }
       }

        /// <summary>
        /// Searches the top-level parameters first and then one level into each Complex value. A
        /// parameter is checked before its own nested properties, and the first hit is returned.
        /// Deeper nesting is not searched. A null Parameters collection throws.
        /// </summary>
        public Property GetProperty(Guid identifier)
        {
            foreach (Parameter p in Parameters)
            {
                if (p.Identifier == identifier)
                {
                    return p;
                }

                Complex c = p.Value as Complex;

                if (c != null)
                {
                    foreach (Property cp in c.Properties)
                    {
                        if (cp.Identifier == identifier)
                        {
                            return cp;
                        }
                    }
                }
            }

            return null;
        }
    }
    #endregion

    #region Forward
    /// <summary>
    /// Represents a Forward action, which may be included as part of a Policy.
    /// </summary>
    [Serializable]
    [XmlRoot("Forward", Namespace = "urn:obratia.net:soa:core")]
    [ActionBehavior(ActionBehavior.Consume)]
    public class Forward : Action, ILicensable
    {
        /// <summary>
        /// Holds the requirement/restriction on the Forward instance.
        /// </summary>
        private Feature feature;

        /// <summary>
        /// Empty means the current domain keeps the task.
        /// </summary>
        private Guid workflow = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the Forward class.
        /// </summary>
        public Forward()
        {
        }

        /// <summary>
        /// Gets or sets the workflow domain of the forwarded task
        /// </summary>
        /// <remarks>
        /// Must be Empty if the current domain is the intended recipient
        /// </remarks>
        [XmlAttribute("workflow", Namespace = "urn:obratia.net:soa:core")]
        public Guid Workflow
        {
            get
            {
                return workflow;
            }

            set
            {
                if (workflow == value)
                {
                    return;
                }

                workflow = value;
                OnPropertyChanged("Workflow");
            }
        }

        #region ILicensable Members

        /// <summary>
        /// Gets or sets a value indicating what limits are placed on operating the instance of the class. 
        /// </summary>
        /// <value>A <see cref="Feature"/> instance.</value>
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Feature Feature
        {
            get
            {
                // The first read with no value set creates a default Forward feature marked
                // Inoperable and caches it. Setting null brings the default back on the next read.
                if (feature != null)
                {
                    return feature;
                }

                feature = new Feature(
                    Obratia.Soa.Constants.Features.Forward, "Forward", LicenseRestriction.Inoperable);

                return feature;
            }

            set
            {
                feature = value;
            }
        }
        #endregion
    }
    #endregion

    #region Decide
    /// <summary>
    /// Represents a Decide action, which may be included as part of a Policy.
    /// </summary>
    [Serializable]
    [XmlRoot("Decide", Namespace = "urn:obratia.net:soa:core")]
    [ActionBehavior(ActionBehavior.Modify)]
    public class Decide : Action, ILicensable
    {
        private EvaluationList evaluations;

        /// <summary>
        /// Both state parameters are created in the constructor, each with a new identifier.
        /// </summary>
        private Parameter conditionsMetStateParameter;

        private Parameter otherStateParameter;

        /// <summary>
        /// Holds the requirement/restriction on the Decide instance.
        /// </summary>
        private Feature feature;

        /// <summary>
        /// Initializes a new instance of the Decide class.
        /// </summary>
        public Decide()
        {
            // Assigned through the setter so that changes to the list are forwarded as Evaluations
            // changes.
            Evaluations = new EvaluationList();

            ConditionsMetState = Parameter.CreateStateSelectionParameter(
                Guid.NewGuid(),
                "ConditionsMetState",
                "Specifies the workflow state that should be set by this action when all of the conditions are met.");

            OtherState = Parameter.CreateStateSelectionParameter(
                Guid.NewGuid(),
                "OtherState",
                "Specifies the workflow state that should be set by this action when all of the conditions are NOT met.");

            #region Default OtherState to "Ignore"

            // OtherState must exist before this step, because the default is chosen from its
            // options. It picks the option whose first complex property has the Ignore identifier.
            // Any failure, such as no match, a non-Complex value or an empty property list, is
            // swallowed, and OtherState keeps whatever value the factory gave it.
            try
            {
                Guid ignoreId = new Guid("{A6A8EEC8-47A0-4de5-81C4-4DF48EBA415A}");

                // Only the first property of each option is compared. An option with a null value
                // or no properties throws here and ends the search.
                var ignore = OtherState.Options.First(
                    c =>
                    (c.Value as Complex).Properties[0].Identifier == ignoreId
                );

                OtherState.Value = ignore.Value;
            }
            catch (Exception)
            {
            }

            #endregion
        }

        /// <summary>
        /// Gets or sets the Evaluation instances.
        /// </summary>
        /// <value>An <see cref="EvaluationList"/> instance.</value>
        [XmlElement("Evaluation", Namespace = "urn:obratia.net:soa:core")]
        public EvaluationList Evaluations
        {
            get
            {
                return evaluations;
            }

            set
            {
                // Reassigning the same instance does nothing, so no duplicate handler is added to
                // it.
                if (object.ReferenceEquals(evaluations, value))
                {
                    return;
                }

                evaluations = value;
                OnPropertyChanged("Evaluations");
                if (evaluations == null)
                {
                    return;
                }

                // Only evaluations added after this point are hooked for property changes. Ones
                // already in the assigned list are not.
                evaluations.CollectionChanged += EvaluationsCollectionChanged;
            }
        }

        /// <summary>
        /// Gets or sets the parameter that corresponds to the workflow "state" that should
        /// be set in the event all of the configured conditions are met.
        /// </summary>
        /// <value>A <see cref="Parameter"/> instance.</value>
        [XmlElement("ConditionsMetState", Namespace = "urn:obratia.net:soa:core")]
        public Parameter ConditionsMetState
        {
            get
            {
                return conditionsMetStateParameter;
            }

            set
            {
                if (object.ReferenceEquals(conditionsMetStateParameter, value))
                {
                    return;
                }

                conditionsMetStateParameter = value;
                OnPropertyChanged("ConditionsMetState");
                if (conditionsMetStateParameter == null) { return; }

                // Each assignment of a new parameter adds another handler. A parameter that is
                // replaced keeps raising ConditionsMetState on this Decide.
                conditionsMetStateParameter.PropertyChanged += (s, e) => OnPropertyChanged("ConditionsMetState");
            }
        }

        /// <summary>
        /// Gets or sets the parameter that corresponds to the workflow "state" that should
        /// be set in the event all of the configured conditions are NOT met.
        /// </summary>
        /// <value>A <see cref="Parameter"/> instance.</value>
        [XmlElement("OtherState", Namespace = "urn:obratia.net:soa:core")]
        public Parameter OtherState
        {
            get
            {
                return otherStateParameter;
            }

            set
            {
                if (object.ReferenceEquals(otherStateParameter, value))
                {
                    return;
                }

                otherStateParameter = value;
                OnPropertyChanged("OtherState");
                if (otherStateParameter == null)
                {
                    return;
                }

                // As with ConditionsMetState, a replaced parameter stays subscribed and still
                // raises OtherState here.
                otherStateParameter.PropertyChanged += (s, e) => OnPropertyChanged("OtherState");
            }
        }

        /// <summary>
        /// Protected, so a subclass that swaps the collection can reuse the same forwarding.
        /// </summary>
        protected void EvaluationsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Evaluations");

            if (e.NewItems != null)
            {
                foreach (Evaluation eval in e.NewItems)
                {
                    eval.PropertyChanged += EvaluationPropertyChanged;
                }
            }
        }

        private void EvaluationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Evaluations");
        }

        #region ILicensable Members

        /// <summary>
        /// Gets or sets a value indicating what limits are placed on operating the instance of the class. 
        /// </summary>
        /// <value>A <see cref="Feature"/> instance.</value>
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Feature Feature
        {
            get
            {
                if (feature != null)
                {
                    return feature;
                }

                // Lazily builds the default Decide feature, restricted to Inoperable, on the first
                // read when none is set.
                feature = new Feature(
                    Obratia.Soa.Constants.Features.Decide, "Decide", LicenseRestriction.Inoperable);

                return feature;
            }

            set
            {
                feature = value;
            }
        }
        #endregion
    }
    #endregion

    #region Compute
    /// <summary>
    /// Represents a compute action, which may be included as part of a Policy.
    /// </summary>
    [Serializable]
    [XmlRoot("Compute", Namespace = "urn:obratia.net:soa:core")]
    [ActionBehavior(ActionBehavior.Modify)]
    public class Compute : Action, ILicensable
    {
        /// <summary>
        /// Shared by all Compute instances and filled once on first use. It holds one prototype of
        /// each function.
        /// </summary>
        private static List<Soa.Function.Function> functionList;

        private Guid functionReference = Guid.Empty;

        private ObservableCollection<Parameter> arguments;

        private Generate result;

        /// <summary>
        /// Holds the requirement/restriction on the Compute instance.
        /// </summary>
        private Feature feature;

        /// <summary>
        /// Initializes a new instance of the Compute class.
        /// </summary>
        public Compute()
        {
            Arguments = new ObservableCollection<Parameter>();
        }

        /// <summary>
        /// Gets computable functions.
        /// </summary>
        /// <value>A <see cref="List{T}"/> of Function objects.</value>
        public static List<Soa.Function.Function> Functions
        {
            get
            {
                return InitializeFunctions();
            }
        }

        /// <summary>
        /// The catalog order is fixed here, and so is the order Functions returns. Once built, the
        /// list is returned as the same instance every time, so callers that change it change it
        /// for every Compute.
        /// </summary>
        private static List<Obratia.Soa.Function.Function> InitializeFunctions()
        {
            if (functionList == null)
            {
                functionList = new List<Obratia.Soa.Function.Function>();
                functionList.AddRange(new Soa.Function.Function[]
                    {
                        new Soa.Function.Sum(),
                        new Soa.Function.Difference(),
                        new Soa.Function.Multiply(),
                        new Soa.Function.Divide(),
                        new Soa.Function.Min(),
                        new Soa.Function.Max(),
                        new Soa.Function.Concat(),
                        new Soa.Function.Cast(),
                        new Soa.Function.Substring(),
                        new Soa.Function.SubstringCharacter()
                    });
            }

            return functionList;
        }

        /// <summary>
        /// Searches for a mathematical function based upon the identifier.
        /// </summary>
        /// <param name="identifier">Function identifier.</param>
        /// <returns>The Function instance or null if not found.</returns>
        public static Soa.Function.Function LookupFunctionByIdentifier(Guid identifier)
        {
            // Returns a new instance of the matching prototype's type rather than the shared
            // prototype, so callers get their own copy. This needs each function type to have a
            // public parameterless constructor. An unknown identifier returns null.
            foreach (Soa.Function.Function f in Functions)
            {
                if (f.Identifier == identifier)
                {
                    return Activator.CreateInstance(f.GetType()) as Soa.Function.Function;
                }
            }

            return null;
        }
        /// <summary>
        /// Gets or sets the compute result. This component is required for the computation
        /// to be evaluated. The result may not longer be present in the event the computed result
        /// has been used for a subsequent generate action.
        /// </summary>
        [XmlElement("Result", Namespace = "urn:obratia.net:soa:core")]
        public Generate Result
        {
            get
            {
                return result;
            }

            set
            {
                // Only a different instance raises Result and gets hooked. The old result keeps
                // its handler and can still raise Result after it is replaced.
                if (result != value)
                {
                    result = value;
                    OnPropertyChanged("Result");

                    if (result != null)
                    {
                        result.PropertyChanged += result_PropertyChanged;
                    }
                }
            }
        }

        private void result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Result");
        }
        /// <summary>
        /// Gets or sets the function reference.
        /// </summary>
        /// <value>An <see cref="Guid"/> value.</value>
        [XmlAttribute("function", Namespace = "urn:obratia.net:soa:core")]
        public Guid Function
        {
            get
            {
                return functionReference;
            }

            set
            {
                // Empty is the unset value. Nothing checks that the Guid names a function in the
                // catalog.
                if (functionReference != value)
                {
                    functionReference = value;
                    OnPropertyChanged("Function");
                }
            }
        }

        /// <summary>
        /// Gets or sets the arguments that are used for evaluating the computation.
        /// </summary>
        /// <value>An <see cref="ObservableCollection{T}"/> instance.</value>
        [XmlElement("Parameter", Namespace = "urn:obratia.net:soa:core")]
        public ObservableCollection<Parameter> Arguments
        {
            get
            {
                return arguments;
            }

            set
            {
                // Reassigning the same collection is a no-op, which prevents a second
                // CollectionChanged handler on it.
                if (object.ReferenceEquals(arguments, value))
                {
                    return;
                }

                arguments = value;
                OnPropertyChanged("Arguments");
                if (arguments == null)
                {
                    return;
                }

                // Arguments already in the assigned collection are not hooked. Only ones added
                // afterwards forward their property changes.
                arguments.CollectionChanged += ArgumentsCollectionChanged;
            }
        }

        /// <summary>
        /// Every collection change is reported as Arguments. Each newly added parameter is hooked
        /// once per add.
        /// </summary>
        private void ArgumentsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Arguments");

            if (e.NewItems != null)
            {
                foreach (Parameter parameter in e.NewItems)
                {
                    parameter.PropertyChanged += ParameterPropertyChanged;
                }
            }
        }

        private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Arguments");
        }

        #region ILicensable Members

        /// <summary>
        /// Gets or sets a value indicating what limits are placed on operating the instance of the class. 
        /// </summary>
        /// <value>A <see cref="Feature"/> instance.</value>
        [XmlElement(Namespace = "urn:obratia.net:soa:core")]
        public Feature Feature
        {
            get
            {
                if (feature != null)
                {
                    return feature;
                }

                // With no feature set, reading creates a Compute feature restricted to Inoperable
                // and keeps it.
                feature = new Feature(
                    Obratia.Soa.Constants.Features.Compute, "Compute", LicenseRestriction.Inoperable);

                return feature;
            }

            set
            {
                feature = value;
            }
        }
        #endregion
    }
    #endregion

    #region Synchronize
    /// <summary>
    /// Synchronize
    /// </summary>
    [Serializable]
    [XmlRoot("Synchronize", Namespace = "urn:obratia.net:soa:core")]
    public class Synchronize : Action
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Synchronize"/> class.
        /// </summary>
        public Synchronize()
        {
        }
    }
    #endregion

    #region License
    /// <summary>
    /// A license is a collection of features, possibly including
    /// an expiration date.
    /// </summary>
    [Serializable]
    [XmlRoot("License", Namespace = "urn:obratia.net:soa:core")]
    [Obsolete("Use renamed class")]
    public class License : Document
    {
        private List<Feature> features;

        /// <summary>
        /// Starts with an empty feature list, so a license with no Feature elements deserializes to
        /// an empty list rather than null.
        /// </summary>
        public License()
		{
            features = new List<Feature>();
		}

        /// <summary>
        /// Gets or sets the license features.
        /// </summary>
        [XmlElement("Feature", Namespace = "urn:obratia.net:soa:core")]
        public List<Feature> Features
        {
            get
            {
                return features;
            }

            set
            {
                features = value;
            }
        }
	}
	#endregion

	#region Feature
    /// <summary>
    /// A feature that may be included within a license.
    /// </summary>
    [Serializable]
    public class Feature : Unique
    {
        private string name = string.Empty;

        private LicenseRestriction restriction;

        /// <summary>
        /// Specifies the impairment that should be added to the 
        /// final rendition or file created by an application when
        /// restricted by licensing.
        /// </summary>
        private string impairment;

        /// <summary>
        /// Initializes a new instance of the Feature class.
        /// </summary>
		public Feature()
		{
		}

        /// <summary>
        /// Initializes a new instance of the Feature class.
        /// </summary>
        /// <param name="identifier">
        /// The feature identifier.
        /// </param>
        /// <param name="name">
        /// The feature name.
        /// </param>
        /// <param name="restriction">
        /// The license restriction to be applied against an implementation.
        /// </param>
        public Feature(Guid identifier, string name, LicenseRestriction restriction) : base(identifier)
        {
            // The fields are set directly, so the same values could equally come through the
            // public setters. None of the Feature setters raise change notification.
            this.name = name;
            this.restriction = restriction;
        }

        /// <summary>
        /// Gets or sets the name of the feature.
        /// </summary>
        [XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the license restriction to be applied against a feature.
        /// </summary>
        /// <remarks>
        /// Not all possible license restrictions apply to all features.
        /// </remarks>
        [XmlAttribute("restriction", Namespace = "urn:obratia.net:soa:core")]
        public LicenseRestriction Restriction
        {
            get
            {
                return restriction;
            }

            set
            {
                restriction = value;
            }
        }

        /// <summary>
        /// Gets or sets the description of the impairment that should be included with 
        /// any output asset that is created while the feature is impaired.
        /// </summary>
        [XmlAttribute("impairment", Namespace = "urn:obratia.net:soa:core")]
        public string ImpairmentDescription
        {
            get
            {
                return impairment;
            }

            set
            {
                impairment = value;
            }
        }
    }
    #endregion
}
