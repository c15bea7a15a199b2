/*
 * A configurable setting document: a name, a summary, an enabled flag, a deletable flag, a type
 * GUID and a collection of Parameter objects. The Parameters setter subscribes to the collection's
 * changes, and each parameter added later has its PropertyChanged hooked. Adding a parameter or
 * editing one therefore surfaces as a "Parameters" change on the setting.
 * CreateRemoteShareAuthorizationSetting builds a ready-made, disabled setting with username,
 * password and path parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obratia.Soa.Vocabulary
{
	/// <summary>
	/// Object describing a Configurable value.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlRoot("Setting", Namespace = "urn:obratia.net:soa:core")]
    public class Setting : Document
	{
        /// <summary>
        /// Builds a new Setting whose parameters, in order, are username, password and remote path,
        /// each keyed by a DomainSettingIdentifiers value. The setting is disabled and marked
        /// Disposable, and its SettingType is the remote-share type.
        /// </summary>
        public static Setting CreateRemoteShareAuthorizationSetting()
        {
            Setting remoteFilesystemSetting = new Setting();

            Parameter usernameParameter = null;
            Parameter passwordParameter = null;
            Parameter pathParameter = null;

            usernameParameter = new Parameter(DomainSettingIdentifiers.DomainRemoteShareAuthenticationUsernameParameter, typeof(String), false);
            usernameParameter.Name = "Username";
            usernameParameter.Value = "";
            usernameParameter.Description = "The username of an account that has credentials to access a remote filesystem. Username should be in the form of either DOMAIN\\username, or simply the username, depending upon whether this service is running in a Windows Workgroup or in a Windows Domain.";

            passwordParameter = new Parameter(DomainSettingIdentifiers.DomainRemoteShareAuthenticationPasswordParameter, typeof(String), false);
            passwordParameter.Name = "Password";
            passwordParameter.Value = "";
            passwordParameter.IsPassword = true;
            passwordParameter.Description = "The password of the account utilized to provide authentication with the remote filesystem.";

            // Typed as Uri and, unlike the other two, given no Value here.
            pathParameter = new Parameter(DomainSettingIdentifiers.DomainRemoteShareAuthenticationPath, typeof(Uri), false);
            pathParameter.Name = "Remote filesystem location";
            pathParameter.Description = "The path of the remote filesystem that credentials are being provided for.";

            // false already equals the default, so the Enabled setter returns early and raises no
            // notification.
            remoteFilesystemSetting.Enabled = false;
            remoteFilesystemSetting.Name = "Remote Filesystem Authentication";
            remoteFilesystemSetting.Summary = "Specify the required credentials to access a remote filesystem location.";
            remoteFilesystemSetting.SettingType = DomainSettingIdentifiers.DomainRemoteShareAuthentication;
            remoteFilesystemSetting.Disposable = true;
            // Each Add raises CollectionChanged, which hooks the parameter's PropertyChanged and
            // raises a "Parameters" notification.
            remoteFilesystemSetting.Parameters.Add(usernameParameter);
            remoteFilesystemSetting.Parameters.Add(passwordParameter);
            remoteFilesystemSetting.Parameters.Add(pathParameter);
            return remoteFilesystemSetting;
        }

		private string name;
		private string summary;
		private bool enabled;
		/// <summary>
		/// Backs Disposable, whose setter raises no change notification.
		/// </summary>
		private bool mayBeDeleted;
        private Guid settingType = Guid.Empty;

		private ObservableCollection<Parameter> parameters;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Setting()
		{
			// Goes through the property rather than the field, so the CollectionChanged handler is
			// attached from the start.
			Parameters = new ObservableCollection<Parameter>();
		}

        [System.Xml.Serialization.XmlAttribute("name", Namespace = "urn:obratia.net:soa:core")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// Ignores case, so changing "Foo" to "FOO" keeps "Foo" and raises nothing. Two
				// nulls also count as equal.
				if (String.Compare(name, value, true) == 0)
				{
					return;
				}
				name = value;
				OnPropertyChanged("Name");
			}
		}

        [System.Xml.Serialization.XmlAttribute("summary", Namespace = "urn:obratia.net:soa:core")]
		public string Summary
		{
			get
			{
				return summary;
			}
			set
			{
				// Same case-insensitive rule as Name.
				if (String.Compare(summary, value, true) == 0)
				{
					return;
				}
				summary = value;
				OnPropertyChanged("Summary");
			}
		}

        [System.Xml.Serialization.XmlAttribute("enabled", Namespace = "urn:obratia.net:soa:core")]
        public bool Enabled
		{
			get { return enabled; }
			set {
				if (enabled == value)
				{
					return;
				}
				enabled = value;
				OnPropertyChanged("Enabled");

			}
		}
        [System.Xml.Serialization.XmlAttribute("disposable", Namespace = "urn:obratia.net:soa:core")]
		public bool Disposable
		{
			get { return mayBeDeleted; }
			set { mayBeDeleted = value; }
		}

        [System.Xml.Serialization.XmlAttribute("type", Namespace = "urn:obratia.net:soa:core")]
        public Guid SettingType
        {
            get { return settingType; }
            set { settingType = value; }
        }

        [System.Xml.Serialization.XmlElement("Parameter", Namespace = "urn:obratia.net:soa:core")]
        public ObservableCollection<Parameter> Parameters
		{
			get
			{
				return parameters;
			}
			set
			{
				if (parameters == value)
				{
					return;
				}
				parameters = value;
				OnPropertyChanged("Parameters");
				// A null collection is accepted; it is stored and notified, but nothing is
				// subscribed.
				if (parameters == null)
				{
					return;
				}
				parameters.CollectionChanged += ParametersCollectionChanged;
			}
		}

		/// <summary>
		/// Raises the notification for every kind of collection change, removals included. Only new
		/// items are hooked.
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

		/// <summary>
		/// Turns any property change inside a parameter into a change of the setting's Parameters.
		/// </summary>
		void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Parameters");
		}
	}
}
