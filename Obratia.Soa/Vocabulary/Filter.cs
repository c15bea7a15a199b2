using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Defines a grouping of filters.
	/// </summary>
	[Serializable]
	[XmlRoot("FilterCollection", Namespace = "urn:obratia.net:soa:core")]
	public class FilterCollection : Unique
	{
		private bool enabled;
		private ObservableCollection<Filter> filters;



		public FilterCollection()
		{
			this.Filters = new ObservableCollection<Filter>();
		}


		/// <summary>
		/// Used for mapping UI selection between collections.  Looping applications should 
		/// ignore setting this value and instead rely on the order of collections.
		/// </summary>
		[XmlAttribute("enabled", Namespace = "urn:obratia.net:soa:core")]
		public bool Enabled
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

		/// <summary>
		/// A list of filters as defined from a description.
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

	}

	/// <summary>
	/// Defines the user intent of how a piece of media / essences should be used.
	/// </summary>
	[Serializable]
	[ComponentKind("6AAAB567-DB8D-4719-96EC-0DE40C6D58B2")]
	[XmlRoot("Filter", Namespace = "urn:obratia.net:soa:core")]
	public class Filter : Component, IComparable, IOrderable
	{
		private EssenceType essence;
		private ObservableCollection<Selection> selections;
		private Parameter urlToTemplate;

		private bool enabled;
		private int order;
		private Guid component = Guid.Empty;


		public Filter()
		{
			this.Selections = new ObservableCollection<Selection>();
		}

		[XmlAttribute("component", Namespace = "urn:obratia.net:soa:core")]
		public Guid Component
		{
			get
			{
				return component;
			}
			// Setting Component raises no change notification, unlike the other properties of
			// Filter.
			set
			{
				component = value;
			}
		}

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

		[XmlAttribute("enabled", Namespace = "urn:obratia.net:soa:core")]
		public bool Enabled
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

		[XmlAttribute("order", Namespace = "urn:obratia.net:soa:core")]
		public int Order
		{
			get
			{
				return order;
			}
			set
			{
				if (value != order)
				{
					order = value;
					OnPropertyChanged("Order");
				}
			}
		}

		[XmlElement("TemplateUrl", Namespace = "urn:obratia.net:soa:core")]
		public Parameter UrlToTemplate
		{
			get
			{
				return urlToTemplate;
			}

			set
			{
				// The handler is moved from the old parameter to the new one, so only the current
				// parameter's changes raise UrlToTemplate notifications.
				if ( urlToTemplate != value )
				{
					if (urlToTemplate != null)
					{
						urlToTemplate.PropertyChanged -= urlToTemplate_PropertyChanged;
					}

					urlToTemplate = value;
					OnPropertyChanged("UrlToTemplate");
					
					if (urlToTemplate != null)
					{
						urlToTemplate.PropertyChanged += urlToTemplate_PropertyChanged;
					}
					
				}
			}
		}

		void urlToTemplate_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("UrlToTemplate");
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
				if ( (selections == value) == false )
				{
					selections = value;
					OnPropertyChanged("Selections");

					// rebind to the collections to notify the UI of changes
					if( selections != null )
					{
						selections.CollectionChanged +=new NotifyCollectionChangedEventHandler(SelectionsCollectionChanged);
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
		/// Sorts by Order ascending; any object that is not IOrderable, including null, compares as
		/// equal, so mixed lists keep no defined order for it.
		/// </summary>
		public int CompareTo(object obj)
		{
			IOrderable orderable = obj as IOrderable;
			if( orderable != null )
			{
				return this.Order.CompareTo(orderable.Order);
			}

			return 0;
		}

	}

}
