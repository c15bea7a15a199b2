using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Security.Permissions;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Identifies a configured workflow.
	/// </summary>
	[Serializable]
	[XmlRoot("ConfiguredWorkflow", Namespace = "urn:obratia.net:soa:core")]
	public class ConfiguredWorkflow : Unique
	{
		private WorkflowOptions mode;


		public ConfiguredWorkflow()
			: base()
		{
		}

		public ConfiguredWorkflow(Guid identifier)
			: base(identifier)
		{
		}


		/// <summary>
		/// State that the configured workflow should have during 
		/// the submission.
		/// </summary>
		[XmlAttribute("mode", Namespace = "urn:obratia.net:soa:core")]
		public WorkflowOptions Mode
		{
			get
			{
				return mode;
			}

			set
			{
				if (mode != value)
				{
					mode = value;
					OnPropertyChanged("Mode");
				}
			}
		}

		/// <summary>
		/// Not serialized; it is a boolean view over Mode, and setting it to false always writes
		/// Optional, never any other WorkflowOptions value.
		/// </summary>
		[XmlIgnore]
		public bool Required
		{
			get
			{
				return Mode == WorkflowOptions.Required;
			}
			set
			{
				Mode = value ? WorkflowOptions.Required : WorkflowOptions.Optional;
			}
		}
	}

	/// <summary>
	/// A label configured for submitting to the system.
	/// </summary>
	[Serializable]
	[XmlRoot("ConfiguredCatalog", Namespace = "urn:obratia.net:soa:core")]
	public class ConfiguredCatalog : Unique
	{
		private ObservableCollection<string> users;


		public ConfiguredCatalog()
			: base()
		{
			// Assigned through the property so the first Users collection raises the same
			// notification path as a later replacement.
			this.Users = new ObservableCollection<string>();
		}

		public ConfiguredCatalog(Guid identifier)
			: base(identifier)
		{
			this.Users = new ObservableCollection<string>();
		}


		[XmlElement("User", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<string> Users
		{
			get
			{
				return users;
			}

			set
			{
				if (users != value)
				{
					users = value;
					OnPropertyChanged("Users");
				}
			}
		}
	}
	
	/// <summary>
	/// All submit related configurations.
	/// Includes definition of a submit default, submit, and submit event.
	/// </summary>
	[Serializable]
	[XmlRoot("SubmitConfiguration", Namespace = "urn:obratia.net:soa:core")]
	public class SubmitConfiguration : Configuration
	{
		private ConfigurationMode mode;
		private ObservableCollection<ConfiguredWorkflow> workflows;
		private ObservableCollection<Guid> variables;
		private ObservableCollection<Guid> labels;
		/// <summary>
		/// Both of these default to true, so a document that omits the attribute keeps the feature
		/// on after loading.
		/// </summary>
		private bool allowLabelAddDelete = true;
		private bool showMediaVersionList = true;
		private bool deleteBinder;
		private ObservableCollection<ConfiguredCatalog> catalogs;


		public SubmitConfiguration()
		{
			// Collections are assigned through their setters, not the fields, so the
			// collection-changed handlers are attached from construction onward.
			this.Workflows = new ObservableCollection<ConfiguredWorkflow>();
			this.Variables = new ObservableCollection<Guid>();
			this.Labels = new ObservableCollection<Guid>();
			this.Catalogs = new ObservableCollection<ConfiguredCatalog>();
		}

		[XmlAttribute("mode", Namespace = "urn:obratia.net:soa:core")]
		public ConfigurationMode Mode
		{
			get
			{
				return mode;
			}

			set
			{
				if(mode != value)
				{
					mode = value;
					OnPropertyChanged("Mode");
				}
			}
		}

		/// <summary>
		/// A list of workflow configurations.
		/// </summary>
		[XmlElement("Workflow",Namespace="urn:obratia.net:soa:core")]
		public ObservableCollection<ConfiguredWorkflow> Workflows
		{
			get
			{
				return workflows;
			}

			// The old collection is not unsubscribed, so a replaced collection still raises
			// Workflows notifications on this object if it is changed later.
			set
			{	
				if( (workflows == value) == false )
				{
					workflows = value;
					OnPropertyChanged("Workflows");

					// rebind to the collections to notify the UI of changes
					if (workflows != null)
					{
						workflows.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkflowsCollectionChanged);
					}
				}
			}
		}

		/// <summary>
		/// Only items added after the collection is attached get a property handler; items already
		/// inside a collection passed to the setter do not bubble their changes up.
		/// </summary>
		private void WorkflowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Workflows");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (ConfiguredWorkflow element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(WorkflowPropertyChanged);
				}
			}
		}

		private void WorkflowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Workflows");
		}

		/// <summary>
		/// Allows adding and deleting of labels.
		/// </summary>
		[XmlAttribute("AllowLabelAddDelete", Namespace = "urn:obratia.net:soa:core")]
		public bool AllowLabelAddDelete
		{
			get
			{
				return allowLabelAddDelete;
			}

			set
			{
				if( allowLabelAddDelete != value )
				{
					allowLabelAddDelete = value;
					OnPropertyChanged("AllowLabelAddDelete");
				}
			}
		}

		/// <summary>
		/// A list of labels configurations.
		/// </summary>
		[XmlElement("Label", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Guid> Labels
		{
			get
			{
				return labels;
			}

			set
			{
				if( (labels == value) == false )
				{
					labels = value;
					OnPropertyChanged("Labels");

					// rebind to the collections to notify the UI of changes
					if (labels != null)
					{
						labels.CollectionChanged += new NotifyCollectionChangedEventHandler(labels_CollectionChanged);
					}

				}
			}
		}

		/// <summary>
		/// Labels and Variables hold plain Guids, so there is no per-item property change to bubble
		/// up, only membership changes.
		/// </summary>
		void labels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Labels");
		}


		/// <summary>
		/// A list of variable configurations.
		/// </summary>
		[XmlElement("Variable", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<Guid> Variables
		{
			get
			{
				return variables;
			}

			set
			{
				if( (variables == value) == false )
				{
					variables = value;
					OnPropertyChanged("Variables");

					// rebind to the collections to notify the UI of changes
					if (variables != null)
					{
						variables.CollectionChanged += new NotifyCollectionChangedEventHandler(variables_CollectionChanged);
					}

				}
			}
		}

		void variables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Variables");
		}


		/// <summary>
		/// Enables the list of media versions dialog.
		/// </summary>
		[XmlAttribute("ShowMediaVersionList", Namespace = "urn:obratia.net:soa:core")]
		public bool ShowMediaVersionList
		{
			get
			{
				return showMediaVersionList;
			}

			set
			{
				if (showMediaVersionList != value)
				{
					showMediaVersionList = value;
					OnPropertyChanged("ShowMediaVersionList");
				}
			}
		}

		/// <summary>
		/// Deletes the original file as provided in the submit.
		/// </summary>
		[XmlAttribute("DeleteBinder", Namespace = "urn:obratia.net:soa:core")]
		public bool DeleteBinder
		{
			get
			{
				return deleteBinder;
			}

			set
			{
				if (deleteBinder != value)
				{
					deleteBinder = value;
					OnPropertyChanged("DeleteBinder");
				}
			}
		}


		/// <summary>
		/// A list of catalogue configurations.
		/// </summary>
		[XmlElement("Catalog", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<ConfiguredCatalog> Catalogs
		{
			get
			{
				return catalogs;
			}

			set
			{
				if ((catalogs == value) == false)
				{
					catalogs = value;
					OnPropertyChanged("Catalogs");

					// rebind to the collections to notify the UI of changes
					if (catalogs != null)
					{
						catalogs.CollectionChanged += new NotifyCollectionChangedEventHandler(CatalogsCollectionChanged);
					}
				}
			}
		}

		private void CatalogsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Catalogs");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (ConfiguredCatalog element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(CatalogPropertyChanged);
				}
			}
		}

		private void CatalogPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Catalogs");
		}

	}


	/// <summary>
	/// Configurations common to either submit or status.
	/// Includes a name, description, and set of users.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(StatusConfiguration))]
	[XmlInclude(typeof(SubmitConfiguration))]
	abstract public class Configuration : Unique
	{
		private string name;
		private string description;



		public Configuration()
			: base()
		{
		}

		/// <summary>
		/// Name of the asset.
		/// </summary>
		[XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
		public string Name
		{
			get
			{
				return name;
			}

			// The comparison ignores case, so changing only the case of a name, for example "Main"
			// to "main", is dropped and the old value stays stored.
			set
			{
				if ( (string.Compare(name, value, true) == 0) == false )
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Description of this asset.
		/// </summary>
		[XmlAttribute("description", Namespace = "urn:obratia.net:soa:core")]
		public string Description
		{
			get
			{
				return description;
			}

			// Same case-insensitive rule as Name: a description edited only in letter case is not
			// stored.
			set
			{
				if ( (string.Compare(description, value, true) == 0) == false )
				{
					description = value;
					OnPropertyChanged("Description");
				}
			}
		}
	}

	/// <summary>
	/// All status related configurations.
	/// Includes definition of a status default, status, and status event.
	/// </summary>
	[Serializable]
	[XmlRoot("StatusConfiguration", Namespace = "urn:obratia.net:soa:core")]
	public class StatusConfiguration : Configuration
	{
		private ObservableCollection<ConfiguredWorkflow> workflows;


		public StatusConfiguration()
			: base()
		{
			this.Workflows = new ObservableCollection<ConfiguredWorkflow>();
		}

		/// <summary>
		/// A list of workflow configurations.
		/// </summary>
		[XmlElement("Workflow", Namespace = "urn:obratia.net:soa:core")]
		public ObservableCollection<ConfiguredWorkflow> Workflows
		{
			get
			{
				return workflows;
			}

			set
			{
				if ((workflows == value) == false)
				{
					workflows = value;
					OnPropertyChanged("Workflows");

					// rebind to the collections to notify the UI of changes
					if (workflows != null)
					{
						workflows.CollectionChanged += new NotifyCollectionChangedEventHandler(WorkflowsCollectionChanged);
					}
				}
			}
		}

		private void WorkflowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// notify the entire collection has changed
			this.OnPropertyChanged("Workflows");

			// bind to new values so their property changes bubble up
			if (e.NewItems != null)
			{
				foreach (ConfiguredWorkflow element in e.NewItems)
				{
					element.PropertyChanged += new PropertyChangedEventHandler(WorkflowPropertyChanged);
				}
			}
		}

		private void WorkflowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Workflows");
		}
	}

}
