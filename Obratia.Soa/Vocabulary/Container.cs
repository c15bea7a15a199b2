using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Describes the logical organization of a file.
	/// </summary>
	[Serializable]
	[XmlRoot("Codec", Namespace = "urn:obratia.net:soa:core")]
	public class Codec : Component
	{
		private EssenceType essence;
		private ObservableCollection<Selection> selections;



		public Codec()
			: base()
		{
			// Set through the property so selections added later raise Selections notifications on
			// this codec.
			this.Selections = new ObservableCollection<Selection>();
		}
		
		/// <summary>
		/// Describes what this stream describes.
		/// </summary>
		[XmlAttribute("essence", Namespace = "urn:obratia.net:soa:core")]
		public EssenceType Essence
		{
			get
			{
				return essence;
			}

			set
			{
				if (essence != value)
				{
					essence = value;
					OnPropertyChanged("Essence");
				}
			}
		}

		/// <summary>
		/// Some number of selections associated with this component.
		/// This must contain at least one element.
		/// </summary>
		[XmlElement("Selection", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Selection> Selections
		{
			get
			{
				return selections;
			}

			set
			{
				if ((selections == value) == false)
				{
					selections = value;
					OnPropertyChanged("Selections");

					// rebind to the collections to notify the UI of changes
					if (selections != null)
					{
						selections.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectionsCollectionChanged);
					}
				}
			}
		}

		private void SelectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Selections");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Selection element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(SelectionPropertyChanged);
				}
			}
		}

		private void SelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Selections");
		}

	}
	
	/// <summary>
	/// Describes the logical organization of a file.
	/// </summary>
	[Serializable]
	public class Stream : Component
	{
		private EssenceType essence;
		private ObservableCollection<Selection> selections;
		private ObservableCollection<Codec> codecs;
		private ObservableCollection<Filter> filters;
		/// <summary>
		/// Null means the document gave no usable enabled value; EnabledStreams treats null as
		/// enabled, only an explicit false excludes a stream.
		/// </summary>
		private bool? enabled =null;
		private Guid codec = Guid.Empty;


		public Stream()
			: base()
		{
			this.Selections = new ObservableCollection<Selection>();
			this.Codecs = new ObservableCollection<Codec>();
			this.Filters = new ObservableCollection<Filter>();
		}
		
		/// <summary>
		/// Describes what this stream describes.
		/// </summary>
		[XmlAttribute("essence", Namespace = "urn:obratia.net:soa:core")]
		public EssenceType Essence
		{
			get
			{
				return essence;
			}

			set
			{
				if (essence != value)
				{
					essence = value;
					OnPropertyChanged("Essence");
				}
			}
		}

		[XmlIgnore]
		public bool? Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				if (enabled != value)
				{
					enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		[XmlAttribute("enabled", Namespace = "urn:obratia.net:soa:core")]
		public string EnabledValue
		{
			get
			{
				return enabled.HasValue ? XmlConvert.ToString(enabled.Value) : null;
			}
			set
			{
				// Any value XmlConvert cannot read as a boolean, including null, becomes null
				// instead of failing the whole load.
				try
				{
					enabled = XmlConvert.ToBoolean(value);
				}
				catch(Exception)
				{
					enabled = null;
				}

			}
		}


		[XmlAttribute("codec", Namespace = "urn:obratia.net:soa:core")]
		public Guid Codec
		{
			get
			{
				return codec;
			}
			set
			{
				if (codec != value)
				{
					codec = value;
					OnPropertyChanged("Codec");
				}
			}
		}

		/// <summary>
		/// Not serialized; derived from the Codec identifier and the Codecs collection, which are
		/// the stored state.
		/// </summary>
		[XmlIgnore]
		[SoaSelectionAccessor]
		public Codec SelectedCodec
		{
			get
			{
				if (codecs == null)
				{
					return null;
				}

				// find the active exact match in the collection
				foreach (Codec item in codecs)
				{
					// Compares the Codec item against the stored Guid, so the match rests on how
					// Codec equality is defined in Component.
					if (item.Equals(codec))
					{
						return item;
					}
				}

				return null;
			}

			// A value that matches no item in Codecs clears the selection to Guid.Empty; when
			// several match, the last match wins.
			set
			{
				if (codecs == null)
				{
					this.Codec = Guid.Empty;
					return;
				}

				Guid id = Guid.Empty;

				foreach (Codec item in codecs)
				{
					if (item.Equals(value))
					{
						id = item.Identifier;
					}
				}
				this.Codec = id;
			}
		}

		[SoaExclusiveCollection]
		[XmlElement("Codec", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Codec> Codecs
		{
			get
			{
				return codecs;
			}

			set
			{
				if ((codecs == value) == false)
				{
					codecs = value;
					OnPropertyChanged("Codecs");

					// rebind to the collections to notify the UI of changes
					if (codecs != null)
					{
						codecs.CollectionChanged += new NotifyCollectionChangedEventHandler(CodecsCollectionChanged);
					}
				}
			}
		}

		private void CodecsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Codecs");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Codec element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(CodecPropertyChanged);
				}
			}
		}

		private void CodecPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Codecs");
		}


		/// <summary>
		/// Returns a new list on each call, so adding to it does not change Filters, and no
		/// notification is raised for it.
		/// </summary>
		[XmlIgnore]
		public List<Filter> EnabledFilters
		{
			get
			{
				List<Filter> results = new List<Filter>();
				if (filters == null)
				{
					return results;
				}

				foreach (Filter item in filters)
				{
					if (item.Enabled)
					{
						results.Add(item);
					}
				}
				return results;
			}
		}

		/// <summary>
		/// List of filters against stream
		/// </summary>
		[XmlElement("Filter", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Filter> Filters
		{
			get
			{
				return filters;
			}

			set
			{
				if ((filters == value) == false)
				{
					filters = value;
					OnPropertyChanged("Filters");

					// rebind to the collections to notify the UI of changes
					if (filters != null)
					{
						filters.CollectionChanged += new NotifyCollectionChangedEventHandler(FiltersCollectionChanged);
					}
				}
			}
		}

		private void FiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Filters");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Filter element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(FilterPropertyChanged);
				}
			}
		}

		private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Filters");
		}

		/// <summary>
		/// Some number of selections associated with this component.
		/// This must contain at least one element.
		/// </summary>
		[XmlElement("Selection", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Selection> Selections
		{
			get
			{
				return selections;
			}

			set
			{
				if ((selections == value) == false)
				{
					selections = value;
					OnPropertyChanged("Selections");

					// rebind to the collections to notify the UI of changes
					if (selections != null)
					{
						selections.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectionsCollectionChanged);
					}
				}
			}
		}

		private void SelectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Selections");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Selection element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(SelectionPropertyChanged);
				}
			}
		}

		private void SelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Selections");
		}
		/// <summary>
		/// overridden equals to easily compare by essence type
		/// </summary>
		public override bool Equals(object other)
		{
			if (other is EssenceType)
			{
				EssenceType oEssence = (EssenceType)other;
				return oEssence.Equals(this.essence);
			}
			else
			{
				return base.Equals(other);
			}
		}

		/// <summary>
		/// Hash code stays the base one so that identity-based hashing is unchanged by the essence
		/// comparison.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>
	/// Describes a file container and its logical organization.
	/// </summary>
	[Serializable]
	[XmlRoot("Container", Namespace = "urn:obratia.net:soa:core")]
	public class Container : Component
	{
		private string pattern;
		private string regularExpression;
		private string extensions;

		private ObservableCollection<Stream> streams;
		private ObservableCollection<Selection> selections;
		private Guid decoderIdentifier = Guid.Empty;



		public Container()
			: base()
		{
			this.Streams = new ObservableCollection<Stream>();
			this.Selections = new ObservableCollection<Selection>();
		}


		/// <summary>
		/// Read-only Guid view of the decoder; the serialized form goes through DecoderIdentifier.
		/// </summary>
		public Guid Decoder
		{
			get
			{
				return decoderIdentifier;
			}		
		}


		[XmlAttribute("decoder", Namespace = "urn:obratia.net:soa:core")]
		public string DecoderIdentifier
		{
			get
			{
				// Guid.Empty is written as a missing attribute, so an unset decoder leaves no
				// decoder attribute in the XML.
				return (decoderIdentifier != Guid.Empty) ? decoderIdentifier.ToString() : null;
			}
			set
			{
				// A null or malformed Guid string makes the constructor throw, and that case is
				// stored as Guid.Empty so loading continues.
				try
				{
					decoderIdentifier = new Guid(value); 
				}
				catch ( Exception )
				{
					decoderIdentifier = Guid.Empty;
				}
			}
		}

		/// <summary>
		/// Nonformatted string pattern for label usage.
		/// </summary>
		[XmlAttribute("pattern", Namespace = "urn:obratia.net:soa:core")]
		public string Pattern
		{
			get
			{
				return pattern;
			}

			set
			{
				// Case-sensitive here, unlike Configuration.Name, so a change only in letter case
				// is stored and notified.
				if(string.Compare(pattern, value) != 0)
				{
					pattern = value;
					OnPropertyChanged("Pattern");
				}
			}
		}

		/// <summary>
		/// Nonformatted string of the regular expression used to extract metadata.
		/// </summary>
		[XmlAttribute("regular", Namespace = "urn:obratia.net:soa:core")]
		public string Regular
		{
			get
			{
				return regularExpression;
			}

			set
			{ 
				if(string.Compare(regularExpression, value) != 0)
				{
					regularExpression = value;
					OnPropertyChanged("Regular");
				}
			} 
		}

		/// <summary>
		/// Nonformatted separated by '|' or ',' string of the 
		/// extensions of this container format.
		/// </summary>
		[XmlAttribute("extensions", Namespace = "urn:obratia.net:soa:core")]
		public string Extensions
		{
			get
			{
				return extensions;
			}
		    set
			{
				if( string.Compare(extensions, value) != 0)
				{
					extensions = value;
					OnPropertyChanged("Extensions");
				} 
			}
		}

		
		/// <summary>
		/// Returns null when no extensions are set; "mp4|mov,m4v" splits into three entries, and
		/// empty entries are kept, so "|mp4" gives an empty first entry.
		/// </summary>
		public string[] GetExtensions()
		{
			if(extensions == null)
			{
				return null;
			}

			return extensions.Split(new char[] { '|', ',' });
		}
		
		/// <summary>
		/// Returns the first extensions in a set of extensions separated by '|' or ','
		/// </summary>
		public string GetExtension()
		{
			string[] split = GetExtensions();
			if(split == null || split.Length == 0)
			{
				return null;
			}

			// An empty extensions string still gives one element, so this returns an empty string
			// rather than null in that case.
			return split[0];
		}

		[XmlIgnore]
		public List<Stream> EnabledStreams
		{
			get
			{
				List<Stream> results = new List<Stream>();
				if (streams == null)
				{
					return results;
				}

				foreach (Stream item in streams)
				{
					if (item.Enabled != false)
					{
						results.Add(item);
					}
				}
				return results;
			}
		}

		/// <summary>
		/// Some number of streams associated with this container.
		/// </summary>
		[XmlElement("Stream", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Stream> Streams
		{
			get
			{
				return streams;
			}

			set
			{
				if ((streams == value) == false)
				{
					streams = value;
					OnPropertyChanged("Streams");

					// rebind to the collections to notify the UI of changes
					if (streams != null)
					{
						streams.CollectionChanged += new NotifyCollectionChangedEventHandler(StreamsCollectionChanged);
					}
				}
			}
		}

		/// <summary>
		/// Some number of selections associated with this component.
		/// This must contain at least one element.
		/// </summary>
		[XmlElement("Selection", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Selection> Selections
		{
			get
			{
				return selections;
			}

			set
			{
				if ((selections == value) == false)
				{
					selections = value;
					OnPropertyChanged("Selections");

					// rebind to the collections to notify the UI of changes
					if (selections != null)
					{
						selections.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectionsCollectionChanged);
					}
				}
			}
		}

		private void SelectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Selections");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Selection element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(SelectionPropertyChanged);
				}
			}
		}

		private void SelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Selections");
		}


		/// <summary>
		/// An extension parameter on the container takes priority over the Extensions list; when
		/// the parameter exists but its value is not a string the result is null, not the first
		/// listed extension.
		/// </summary>
		[XmlIgnore]
		public string Extension
		{
			get
			{
				Parameter ext = this[Constants.Schema.ContainerExtensionParameterIdentifier];
				if (ext != null)
				{
					return ext.Value as string;
				}

				return GetExtension();
			}
		}


		private void StreamsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Streams");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (Stream element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(StreamPropertyChanged);
				}
			}
		}

		private void StreamPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Streams");
		}
	}

}
