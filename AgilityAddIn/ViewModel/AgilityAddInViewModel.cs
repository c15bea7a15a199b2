/*
 * Handles connecting to and disconnecting from a node. The connect command runs the profile-space
 * refresh on a background task using the current Host and Port. When it finishes,
 * IsConnectedToDomain is set from whether an error occurred, and the error text is shown. Host,
 * Port and the last connection state are read and written directly through the Publish settings,
 * so they live with those settings. The view model creates and disposes the file-path and profiles
 * child view models. Connection controls are enabled only while it is neither connected nor busy.
 */
using System.Windows.Input;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
	/// <summary>
	/// AgilityAddInViewModel
	/// </summary>
#pragma warning disable 1591
    public class AgilityAddInViewModel : AddInViewModelBase
	{
		#region Fields

        FilePathViewModel filePathViewModel;
        ProfilesViewModel profilesViewModel;

		/// <summary>
		/// Passing null lets the base class supply the shared WCF client.
		/// </summary>
		internal AgilityAddInViewModel(Publish settings) : base(settings, null)
		{
			//
			// This view model has ownership of the other view models
			this.FilePathViewModel = new FilePathViewModel(settings);

			this.ProfilesViewModel = new ProfilesViewModel(settings);

			//
			// If we were previously connected to the node, reconnect on initialization
			if (this.WasConnectedToDomain)
			{
				// This runs after both child view models exist, because the background work calls
				// into ProfilesViewModel. If the saved flag says the last session was connected, a
				// reconnect starts during construction.
				this.ConnectToNode.Execute(null);
			}
		}

		~AgilityAddInViewModel()
		{
			base.Dispose();
		}

		#endregion

		#region Properties

		public string Host
		{
			get 
			{
				// The "as string" cast gives null, not an exception, when the stored value is not
				// a string.
				string host = Settings.GetParameter(ParameterIDs.Host).Value as string;
				return host;
			}
			set 
			{
				string host = Settings.GetParameter(ParameterIDs.Host).Value as string;
				if (host != value)
				{
					Settings.SetParameter(ParameterIDs.Host, value);
					this.OnPropertyChanged("Host");
				}
			}
		}

		public uint Port
		{
			get 
			{
				// Unboxing throws if the stored value is not a boxed uint.
				uint port = (uint)Settings.GetParameter(ParameterIDs.Port).Value;
				return port;
			}
			set 
			{
				uint port = (uint)Settings.GetParameter(ParameterIDs.Port).Value;
				if (port != value)
				{
					Settings.SetParameter(ParameterIDs.Port, value);
					this.OnPropertyChanged("Port");
				}
			}
		}

		bool isConnectedToDomain;
		public bool IsConnectedToDomain
		{
			get { return this.isConnectedToDomain; }
			private set
			{
				if (this.isConnectedToDomain != value)
				{
					this.isConnectedToDomain = value;
					// Every state change is also saved to settings, so the next construction
					// reconnects exactly when the last saved state was connected.
					this.WasConnectedToDomain = value;
					this.OnPropertyChanged("IsConnectedToDomain");
					// EnableConnectionControls depends on this flag, so it is notified too.
					this.OnPropertyChanged("EnableConnectionControls");
				}
			}
		}

        bool WasConnectedToDomain
        {
            get
            {
                bool wasConnected = (bool)Settings.GetParameter(ParameterIDs.WasConnectedToDomain).Value;
                return wasConnected;
            }
            set
            {
                Settings.SetParameter(ParameterIDs.WasConnectedToDomain, value);
            }
        }

		public bool EnableConnectionControls
		{
		    get { return !this.IsConnectedToDomain && !this.IsBusy; }
		}

		ICommand connectToNodeCommand;
		public ICommand ConnectToNode
		{
			get
			{
				if (this.connectToNodeCommand == null)
				{
					// The command is created once on first access. CanConnectToNode gives its
					// can-execute state.
					this.connectToNodeCommand = new RelayCommand(param => this.OnConnectToNode(), param => this.CanConnectToNode());
				}

				return this.connectToNodeCommand;
			}
		}

		ICommand disconnectFromNodeCommand;
		public ICommand DisconnectFromNode
		{
			get
			{
				if (this.disconnectFromNodeCommand == null)
				{
					this.disconnectFromNodeCommand = new RelayCommand(param => this.OnDisconnectFromNode(), param => this.CanDisconnectFromNode());
				}

				return this.disconnectFromNodeCommand;
			}
		}

		string sdkMessage = string.Empty;

        public ProfilesViewModel ProfilesViewModel
        {
            get
            {
                return this.profilesViewModel;
            }
            set
            {
                if (this.profilesViewModel != value)
                {
                    this.profilesViewModel = value;
                    this.OnPropertyChanged("ProfilesViewModel");
                }
            }
        }

        public FilePathViewModel FilePathViewModel
        {
            get
            {
                return this.filePathViewModel;
            }
            set
            {
                if (this.filePathViewModel != value)
                {
                    this.filePathViewModel = value;
                    this.OnPropertyChanged("FilePathViewModel");
                }
            }
        }

	    #endregion

		#region Methods

		/// <summary>
		/// EnableConnectionControls also depends on IsBusy, so busy changes raise it again.
		/// </summary>
		protected override void OnIsBusyChanged()
		{
			this.OnPropertyChanged("EnableConnectionControls");
		}

		/// <summary>
		/// OnDisposing
		/// </summary>
        protected override void OnDisposing()
		{
			// Dispose of the owned objects
            this.FilePathViewModel.Dispose();

            // The owned children are disposed before the base cleanup runs.
            this.ProfilesViewModel.Dispose();

            base.OnDisposing();
		}

		private void OnConnectToNode()
		{
			if (this.CanConnectToNode())
			{
				this.Message = "Connecting...";

				this.StartBackgroundTask(
					param => this.ConnectToNode_Async(),
					this.OnConnectToNodeCompleted);
			}
		}

		private void OnConnectToNodeCompleted(BackgroundTaskCompletedResult result)
		{
			// Any error means not connected. The message, which was "Connecting...", becomes the
			// mapped error text, or empty on success.
			this.IsConnectedToDomain = result.Error == null;
			this.Message = this.ErrorToUserMessage(result.Error);
		}

		private void ConnectToNode_Async()
		{
            // This runs as the background work started in OnConnectToNode.
            this.ProfilesViewModel.RefreshProfileSpaces(this.Host, this.Port);
		}

        private bool CanConnectToNode()
        {
            return !this.IsConnectedToDomain && !this.IsBusy;
        }

		private void OnDisconnectFromNode()
		{
            if (this.CanDisconnectFromNode())
            {
                // clean up after ourselves
                this.ProfilesViewModel.Clear();

                // Profiles are cleared first. Setting this flag false also saves false, so the
                // next start does not reconnect.
                this.IsConnectedToDomain = false;
            }
		}

        private bool CanDisconnectFromNode()
        {
            // This is true whenever connecting is not allowed: when connected, and also while busy
            // even if not connected.
            return !this.CanConnectToNode();
        }

		#endregion
	}
#pragma warning restore 1591
}
