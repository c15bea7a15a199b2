/*
 * Edits the settings of an MxfAvidContainer for a settings screen and checks them against a remote
 * web service. Most properties read and write straight through to the container, but the web
 * service address is stored as one URI string that the host and port properties split apart and
 * rebuild. A background worker runs the connection test, and its completion handler turns the
 * result into TestResponse text and a TestResponseBrush colour. GetChildren and InterplayFolders
 * call the service directly on the calling thread. GetChildren reuses a cached client and
 * credentials, which the address and login setters discard.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using System.Windows.Input;
    using System.Windows.Media;

    using Model;
    using Obratia.Soa.Pipeline;

    using E = Obratia.Soa.Application.Pipeline.AvidInterplayAssets;
    using F = Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure;

    public class AvidMxfContainerSettingsViewModel : ContainerSettingsViewModel
    {
        private ICommand testInterplay;
        /// <summary>
        /// Runs the connection test off the UI thread. Its IsBusy flag is the only record of
        /// whether a test is running, and it drives both the command's CanExecute and
        /// IsNotTestingInterplay.
        /// </summary>
        private readonly BackgroundWorker interplayTestThread;

        private string testResponse = string.Empty;

        private System.Windows.Media.Brush responseBrush = Brushes.White;

        /// <summary>
        /// Cached by GetChildren and set to null by the host and port setters, so the next
        /// GetChildren call builds a client for the new address.
        /// </summary>
        private E.AssetsPortTypeClient assets;
        /// <summary>
        /// Cached by GetChildren from Username and Password; either setter clears it so the next
        /// call picks up the new login.
        /// </summary>
        private E.UserCredentialsType credentials;

        /// <summary>
        /// The base constructor calls PropertiesChanged before this body runs, so that override
        /// executes while interplayTestThread is still null and must not touch it.
        /// </summary>
        public AvidMxfContainerSettingsViewModel(MxfAvidContainer container)
            : base(container)
        {
            this.interplayTestThread = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
            this.interplayTestThread.DoWork += this.OnInterplayTestThreadDoWork;
            this.interplayTestThread.RunWorkerCompleted += this.OnInterplayTestThreadCompleted;
        }

        public override bool SupportsFileBuffering
        {
            get
            {
                // Returning false makes the base FileBuffering getter report false whatever value
                // is set.
                return false;
            }
        }

        /// <summary>
        /// Called by the base class from PropertiesChanged and from the FileBuffering setter; here
        /// it does nothing.
        /// </summary>
        public override void UpdateStorageModel()
        {
        }

        public override string FileLocationDisplayString
        {
            get
            {
                return "AAF File Location";
            }
        }
        
        public override void PropertiesChanged()
        {
            this.OnPropertyChanged("MediaPath");
            this.OnPropertyChanged("CanSaveSettings");
            
            this.OnPropertyChanged("WebServiceHost");
            this.OnPropertyChanged("WebServicePort");
            this.OnPropertyChanged("InterplayUri");

            this.OnPropertyChanged("Username");
            this.OnPropertyChanged("Password");
            
            base.PropertiesChanged();
        }

        public string MediaPath
        {
            get
            {
                return (this.Container as MxfAvidContainer).SharedPath;
            }
            set
            {
                (this.Container as MxfAvidContainer).SharedPath = value;
                this.OnPropertyChanged("MediaPath");
                this.OnPropertyChanged("CanSaveSettings");
            }
        }
        
        /// <summary>
        /// Parses the container's stored string on every read and returns null only when no string
        /// is stored; a stored value that is not an absolute URI makes the Uri constructor throw.
        /// </summary>
        public Uri WebServiceUri
        {
            get
            {
                var c = this.Container as MxfAvidContainer;
                if (c.WebServiceUri == null)
                {
                    return null;
                }

                var uri = new Uri(c.WebServiceUri);

                return uri;
            }
        }

        public string WebServiceHost
        {
            get
            {
                if (this.WebServiceUri == null)
                {
                    return null;
                }

                return this.WebServiceUri.Host;
            }
            set
            {
                var c = this.Container as MxfAvidContainer;

                var port = this.WebServicePort;

                if (port == null)
                {
                    port = 8081;
                }

                // The setter raises no change notification of its own; PropertiesChanged raises
                // WebServiceHost, WebServicePort and InterplayUri together.
                c.WebServiceUri = "http://" + value + ":" + port.ToString();
                this.assets = null;
            }
        }

        public int? WebServicePort
        {
            get
            {
                if (this.WebServiceUri == null)
                {
                    return null;
                }

                return this.WebServiceUri.Port;
            }
            set
            {
                var c = this.Container as MxfAvidContainer;

                var host = this.WebServiceHost;

                if (string.IsNullOrEmpty(host))
                {
                    host = "localhost";
                }

                c.WebServiceUri = "http://" + host + ":" + value;
                this.assets = null;
            }
        }

        public string InterplayUri
        {
            get
            {
                return (this.Container as MxfAvidContainer).InterplayUri;
            }
            set
            {
                (this.Container as MxfAvidContainer).InterplayUri = value;
                this.OnPropertyChanged("InterplayUri");
            }
        }
        
        public string Username
        {
            get
            {
                return (this.Container as MxfAvidContainer).Username;
            }
            set
            {
                (this.Container as MxfAvidContainer).Username = value;
                this.credentials = null;
                this.OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get
            {
                return (this.Container as MxfAvidContainer).Password;
            }
            set
            {
                (this.Container as MxfAvidContainer).Password = value;
                this.credentials = null;
                this.OnPropertyChanged("Password");
            }
        }

        public ICommand TestInterplay
        {
            get
            {
                // Created once. CanExecute is false while a test is running, so a second run
                // cannot start until the worker completes.
                return this.testInterplay ?? (this.testInterplay = new RelayCommand(param => this.OnTestInterplay(), param => this.CanTestInterplay()));
            }
        }

        public string TestResponse
        {
            get
            {
                return this.testResponse;
            }

            private set
            {
                this.testResponse = value;
                this.OnPropertyChanged("TestResponse");
            }
        }

        public Brush TestResponseBrush
        {
            get
            {
                return this.responseBrush;
            }

            set
            {
                this.responseBrush = value;
                this.OnPropertyChanged("TestResponseBrush");
            }
        }

        /// <summary>
        /// Announced from the worker thread when a test starts and from the completion handler when
        /// it ends, because IsBusy raises no change event itself.
        /// </summary>
        public bool IsNotTestingInterplay
        {
            get
            {
                return !this.IsTestingInterplay;
            }
        }

        public override string FriendlyName
        {
            get
            {
                return MxfAvidContainer.DisplayName;
            }
        }

        public override bool CanSaveSettings
        {
            get
            {
                // StoragePath's getter fills in a default when the container path is empty, so
                // this usually turns on whether MediaPath is set; for that reason MediaPath's
                // setter also raises CanSaveSettings.
                return !String.IsNullOrEmpty(this.StoragePath) && !String.IsNullOrEmpty(this.MediaPath);
            }
        }

        private bool IsTestingInterplay
        {
            get
            {
                return this.interplayTestThread.IsBusy;
            }
        }

        /// <summary>
        /// Clears the message only; TestResponseBrush keeps its last colour.
        /// </summary>
        public void Reset()
        {
            this.TestResponse = string.Empty;
        }

        private void OnTestInterplay()
        {
            // Checked again because RunWorkerAsync throws if the worker is already busy.
            if (this.CanTestInterplay())
            {
                this.interplayTestThread.RunWorkerAsync();
            }
        }

        private bool CanTestInterplay()
        {
            return !this.IsTestingInterplay;
        }

        public List<string> GetChildren(string interplayUri)
        {
            var result = new List<string>();

            // The client and credentials are cached on first use and rebuilt after the host, port,
            // username or password is changed through this view model.
            if (this.assets == null)
            {
                this.assets = new E.AssetsPortTypeClient("AssetsPort", "http://" + this.WebServiceHost + ":" + this.WebServicePort + "/services/Assets");
            }

            if (this.credentials == null)
            {
                this.credentials = new E.UserCredentialsType();
                this.credentials.Password = this.Password;
                this.credentials.Username = this.Username;
            }

            var args = new E.GetChildrenType();
            args.InterplayURI = interplayUri;

            // Asks for folders only. Each Specified flag is set to true so the serializer sends
            // the matching value, including the false ones.
            args.IncludeFolders = true;
            args.IncludeFoldersSpecified = true;

            args.IncludeFiles = false;
            args.IncludeFilesSpecified = true;

            args.IncludeMOBs = false;
            args.IncludeMOBsSpecified = true;

            // A synchronous call on the caller's thread; any fault it raises propagates to the
            // caller.
            var response = this.assets.GetChildren(this.credentials, args);

            // Only each child's InterplayURI is kept, in the order the service returns them.
            foreach (var item in response.Results)
            {
                result.Add(item.InterplayURI);
            }

            return result;
        }

        private void OnInterplayTestThreadDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, where IsBusy is already true; raising IsNotTestingInterplay
            // through the application dispatcher lets bound controls show the running state.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() => this.OnPropertyChanged("IsNotTestingInterplay")));
            
            var result = DocumentModel.VerifyInterplayConnection(this.WebServiceHost, this.WebServicePort, this.Username, this.Password);
            // Only the error list is passed on; a null Result tells the completion handler that
            // the test succeeded.
            if (result.Errors != null)
            {
                e.Result = result.Errors;
            }
        }

        private void OnInterplayTestThreadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the test on the thread whose synchronization context started the worker,
            // so bound properties can be set directly. An exception thrown in DoWork arrives as
            // e.Error and is shown in red.
            this.OnPropertyChanged("IsNotTestingInterplay");
            // Makes WPF re-query CanExecute so the TestInterplay command becomes enabled again.
            CommandManager.InvalidateRequerySuggested();

            var message = "Your settings are OK!";
            Brush responseBrush = Brushes.White;

            if (e.Error != null)
            {
                message = e.Error.Message;
                responseBrush = Brushes.Red;
            }
            else if (e.Result != null && e.Result is E.ErrorType[])
            {
                var errors = e.Result as E.ErrorType[];
                message = string.Empty;

                foreach (var error in errors)
                {
                    // Each error adds a newline and then its Details, or its Message when Details
                    // is empty. Two errors with details a and b give a newline, a, a newline, b,
                    // so the text starts with a newline.
                    message = message + "\n" + (!string.IsNullOrEmpty(error.Details) ? error.Details : error.Message);
                }
                
                responseBrush = Brushes.Red;
            }

            this.TestResponse = message;
            this.TestResponseBrush = responseBrush;
        }

        public IEnumerable<InterplayFolderViewModel> InterplayFolders
        {
            get
            {
                var result = new List<InterplayFolderViewModel>();

                // Each read creates a new infrastructure client and makes a synchronous call. One
                // root folder view model is built per workgroup name, and each is handed this view
                // model.
                var service = new F.InfrastructurePortTypeClient("InfrastructurePort", "http://" + this.WebServiceHost + ":" + this.WebServicePort + "/services/Infrastructure");
                var request = new F.GetConfigurationInformationType();

                var response = service.GetConfigurationInformation(request);

                foreach (var workgroup in response.Results.Workgroup)
                {
                    result.Add(InterplayFolderViewModel.CreateRoot(workgroup.WorkgroupName, this));
                }

                return result;
            }
        }
    }
}
