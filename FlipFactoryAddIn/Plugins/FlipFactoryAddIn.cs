/*
 * Builds a pipeline plugin that, on chosen writer events, posts an XML job message describing the
 * written clip and its labels to an HTTP endpoint at the configured address. It also offers, as
 * custom metadata, the labels that the server's capability list and the configured factory share.
 * Assigning Settings starts two asynchronous HTTP requests. Each reply callback stores its own
 * list of label elements and calls ConvertMDMLToLabels, which rebuilds the metadata only once both
 * lists are present, so the replies may arrive in either order. All plugin instances share one
 * static service browser through a reference count. The browser watches multicast DNS for HTTP
 * services whose names start with "FlipFactory" and keeps them in an observable list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml;
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
using Obratia.Soa.Net;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// The MEF Export attribute lets the host's composition container find this class as an
    /// IPipelineControlPlugin.
    /// </summary>
    [Export(typeof(IPipelineControlPlugin))]
    public class FlipFactoryAddIn : IPipelineControlPlugin, IDisposable
    {
        #region Members
        private readonly String pluginName = "FlipFactory";
        /// <summary>
        /// Cleared and refilled by ConvertMDMLToLabels from a response callback thread.
        /// CustomMetadata hands out this same list, so holders see it change after discovery.
        /// </summary>
        private readonly List<Label> customMetadata = new List<Label>();
        /// <summary>
        /// Starts with the defaults from InitializeSettings and is replaced as a whole by the
        /// Settings setter.
        /// </summary>
        private Publish settings = new Publish();
        private readonly Version version = new Version(2,0,0);
        private ImageBrush smallIcon;
        /// <summary>
        /// Both label lists stay null until their reply is parsed. DiscoverLabels resets them so
        /// lists fetched for earlier settings are never combined with new ones.
        /// </summary>
        private IEnumerable<XElement> labelsFromCapability = null;
        private IEnumerable<XElement> labelsFromSelectedFactory = null;

        /// <summary>
        /// Shared by every instance: created by the first constructor and closed by Dispose when
        /// the reference count falls to zero.
        /// </summary>
        public static FlipFactoryServiceBrowser flipFactoryServiceBrowser = null;
        /// <summary>
        /// Counts live plugin instances that hold the shared browser.
        /// </summary>
        private static int browserReferenceCount = 0;
        #endregion

        public FlipFactoryAddIn()
        {

            System.Drawing.Bitmap DrawingIcon = Properties.Resources.FlipFactoryIcon;
            // Converts the GDI+ resource bitmap to a WPF BitmapSource through an HBITMAP handle.
            BitmapSource SourceIcon = Imaging.CreateBitmapSourceFromHBitmap(DrawingIcon.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            smallIcon = new ImageBrush(SourceIcon);
            // Freezing makes the brush read-only, so it can be used from threads other than the
            // one that created it.
            smallIcon.Freeze();

            InitializeSettings();
            if (flipFactoryServiceBrowser == null)
            {
                flipFactoryServiceBrowser = new FlipFactoryServiceBrowser();
            }
            // Counted whether or not this instance created the browser, so that Dispose can pair
            // each construction with one decrement.
            browserReferenceCount++;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~FlipFactoryAddIn()
        {
            Dispose();
        }

        #region Methods
        private void InitializeSettings()
        {
            // Uses the same identifier that the ID property returns.
            settings.Identifier = Vocabulary.Publish.FlipFactory;

            // Copies each default parameter into the new settings so every key read later through
            // the settings indexer has an entry.
            foreach(Parameter p in DefaultParameters.Parameters)
            {
                settings.Parameters.Add(p);
            }
        }
        
        // MDML to Labels and convert back
        private Type ConvertMDMLStringToType(XAttribute type)
        {
            // Maps the MDML type attribute "text" to String and "time" to DateTime. A missing
            // attribute or any other value gives null.
            if(type != null)
            {
                switch (type.Value.ToString())
                {
                    case "text":
                        {
                            return typeof(String);
                        }
                    case "time":
                        {
                            return typeof(DateTime);
                        }
				}
            }
            return null;
        }
        
        /// <summary>
        /// Inverse of the mapping above. Any other type yields "unknown", which maps back to null
        /// when read in again.
        /// </summary>
        private String ConvertTypeToMDMLString(Type type)
        {
            if (type == typeof(String))
            {
                return "text";
            }
            else if (type == typeof(DateTime))
            {
                return "time";
            }
            
            return "unknown";
        }
        
        /// <summary>
        /// Starts both lookups and returns at once; any failure while building the requests is
        /// swallowed, which leaves both lists null and the metadata unchanged.
        /// </summary>
        private void DiscoverLabels()
        {
            labelsFromSelectedFactory = null;
            labelsFromCapability = null;

            try
            {
                String address = ((Value)settings[ParameterIDs.Address]).ValueString;
                String accountName = ((Value)settings[ParameterIDs.AccountName]).ValueString;

                String targetGetUser = "http://" + ((Value)settings[ParameterIDs.Address]).ValueString + "/Procedure?method=getUser&username=" + accountName;
                HttpWebRequest requestGetUser = (HttpWebRequest)WebRequest.Create(targetGetUser);
                // Neither request is awaited, so the two callbacks can run on different
                // thread-pool threads in either order.
                requestGetUser.BeginGetResponse(new AsyncCallback(OnGetUser), requestGetUser);

                String target = "http://" + address + "/Procedure?method=getCapability";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                request.BeginGetResponse(new AsyncCallback(OnGetCapability), request);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the label elements listed under each factory element whose name attribute equals
        /// the configured FactoryName.
        /// </summary>
        private void OnGetUser(IAsyncResult asyncResult)
        {
            try
            {
                String factoryName = ((Value)settings[ParameterIDs.FactoryName]).ValueString;
                HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
                HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                XmlTextReader reader = new XmlTextReader(response.GetResponseStream());
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the reply.
                reader.XmlResolver = null;

                XDocument doc = XDocument.Load(reader);
                response.Close();
                var xe = doc.Descendants("factory");
                // This query is deferred. It is evaluated against the loaded document each time
                // ConvertMDMLToLabels tests membership, possibly from the other callback's thread.
                var selected = from x in xe
                               where x.Attribute("name").Value.ToString() == factoryName
                               select x;

                labelsFromSelectedFactory = selected.Descendants("label");

                ConvertMDMLToLabels();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Stores the server's full label catalogue, then tries the merge.
        /// </summary>
        private void OnGetCapability(IAsyncResult asyncResult)
        {
            try
            {
                HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
                HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                XmlTextReader reader = new XmlTextReader(response.GetResponseStream());
                reader.XmlResolver = null;

                XDocument doc = XDocument.Load(reader);
                response.Close();
                // Distinct keeps the first element for each uuid. Elements without a uuid never
                // compare equal, even to themselves, so each of them is kept.
                labelsFromCapability = doc.Descendants("label").Distinct(new LabelComparer());
                ConvertMDMLToLabels();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one label element per label, with a child element for each parameter whose
        /// ValueString isn't null. For example, a parameter with Name "Title", Description "title",
        /// a String type and value "News" gives &lt;title name="Title"
        /// type="text"&gt;News&lt;/title&gt;.
        /// </summary>
        private List<XElement> ConvertLabelsToMDML(IList<Label> labels)
        {
            List<XElement> labelsCapabilityList = new List<XElement>();

            foreach (Label l in labels)
            {
                // A description or name that isn't a valid XML name makes the XElement constructor
                // throw; the catch then drops only that label.
                try
                {
                    labelsCapabilityList.Add(
                        new XElement("label",
                            new XAttribute("uuid", l.Identifier),
                            new XAttribute("name", l.Name),
                            from x in l.Parameters
                            where x.ValueString != null
                            select new XElement( 
                                (x.Description != null && x.Description != "") ? x.Description : x.Name,
                                new XAttribute("name", x.Name),
                                new XAttribute("type", this.ConvertTypeToMDMLString(x.ValueType)),
                                x.ValueString)));
                }
                catch (Exception)
                {
                }
            }
            return labelsCapabilityList;
        }


        /// <summary>
        /// Keeps capability labels whose uuid also appears under the selected factory and turns
        /// each into a Label. Parameter definitions come from the capability entry, not from the
        /// factory's entry.
        /// </summary>
        private void ConvertMDMLToLabels()
        {
            if (labelsFromCapability != null && labelsFromSelectedFactory != null)
            {
                // Runs only after both lists exist, so the second callback to finish does the
                // rebuild.
                this.customMetadata.Clear();
                IEnumerable<XElement> availableLabels = labelsFromCapability.Where(
                    x => { return labelsFromSelectedFactory.Contains<XElement>(x, new LabelComparer()); });
                foreach (XElement ct in availableLabels)
                {
                    // A missing or malformed uuid throws here and ends the rebuild partway; the
                    // exception reaches the calling callback's catch.
                    Guid identifier = new Guid(ct.Attribute("uuid").Value.ToString());
                    // The label with this fixed identifier is left out of the metadata.
                    if (!identifier.Equals(new Guid("ED4ABE3E-410E-4d78-B960-BCECA6E95156")))
                    {
                        // Each child element becomes a Parameter, with its element name stored
                        // back as Description, reversing ConvertLabelsToMDML. The
                        // ObservableCollection constructor enumerates this query at once.
                        IEnumerable<Parameter> p = from c in ct.Elements()
                                               select new Parameter
                                               {
                                                   Name = c.Attribute("name").Value.ToString(),
                                                   Description = c.Name.LocalName,
                                                   ValueType = ConvertMDMLStringToType(c.Attribute("type"))
                                               };
                        Label l = new Label
                        {
                            Name = ct.Attribute("name").Value.ToString(),
                            Identifier = identifier,
                            Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>(p)
                        };

                        this.customMetadata.Add(l);
                    }
                }
            }
        }

        #endregion

        #region IPipelineExtension Members
        /// <summary>
        /// Matches the identifier that InitializeSettings writes into the settings.
        /// </summary>
        public Guid ID
        {
            get { return Vocabulary.Publish.FlipFactory; }
        }

        public bool CanExecute(Version pipelineVersion)
        {
            return true;
        }

        /// <summary>
        /// Sends a job only for a VocabularyClipEventArgs that wraps a writer event. For a
        /// TifoContainer the job is sent when the writer opens; for any other container, when it
        /// closes. Every other event is ignored.
        /// </summary>
        public void PublishEvent(EngineEventArgs args)
        {
            #region Send an UploadRequest to FlipFactory with specific clip passed into addin
            var clipArgs = args as VocabularyClipEventArgs;
            WriterEventArgs writerArgs = null;
            if(clipArgs != null)
                writerArgs = clipArgs.EngineEventArgs as WriterEventArgs;

            // When clipArgs is null, writerArgs stays null, both type tests fail, and
            // short-circuit evaluation never reads clipArgs.Engine.
            if ((writerArgs is WriterOpenEventArgs && clipArgs.Engine.Container is TifoContainer) ||
                (writerArgs is WriterCloseEventArgs && !(clipArgs.Engine.Container is TifoContainer)))
            {
                        #region Create Handoff Target, must use backslash for UNC path and forward slash for file path
                XElement HandoffTarget = null;
                // The FileFormat parameter is used as the destination folder for the handoff
                // target.
                string headerValue = ((Value)settings[ParameterIDs.FileFormat]).ValueString;
                String fileNameValue = Path.GetFileName(clipArgs.Path);
                // A folder containing a double backslash takes the UNC form. For example,
                // "\\server\share" with "clip.mov" gives a file URI whose authority is "server"
                // and whose absolute path is "/share/clip.mov", so path becomes
                // "server/share/clip.mov".
                if (headerValue.Contains("\\\\"))
                {
                    #region UNCParams
                    Uri absolutePathUri = new Uri(Path.Combine(headerValue, fileNameValue));
                    HandoffTarget = new XElement("file",
                                                new XAttribute("name", fileNameValue),
                                                new XAttribute("path", absolutePathUri.Authority + absolutePathUri.AbsolutePath),
                                                new XElement("protocol",
                                                    new XAttribute("name", "Universal Naming Convention"),
                                                    new XAttribute("type", "unc"),
                                                    new XAttribute("role", "destination"),
                                                    new XAttribute("seperator", "/"),
                                                    new XElement("connection",
                                                        new XAttribute("name", "Network File"),
                                                        new XAttribute("type", "pull"),
                                                        new XElement("domain",
                                                            new XAttribute("name", "Domain/Workgroup Name"),
                                                            new XAttribute("type", "domain"),
                                                            new XElement("path",
                                                                new XAttribute("name", "Default Folder"),
                                                                new XAttribute("type", "file"),
                                                                new XAttribute("file-select", "path"))))));
                    #endregion
                }
                else
                {
                    #region General
                    // Any other folder is joined with the file name as a plain path, for example
                    // "D:\out" and "clip.mov" give "D:\out\clip.mov".
                    HandoffTarget = new XElement("file",
                            new XAttribute("type", "file"),
                            new XAttribute("path", Path.Combine(((Value)settings[ParameterIDs.FileFormat]).ValueString, fileNameValue)));
                    #endregion
                }
                
                #endregion

                // The content name comes from ClipBase.Path without its extension, while the
                // handoff file name comes from clipArgs.Path. Each call gets a fresh message uuid.
                XElement messageNode = new XElement("message",
                    new XAttribute("id", ""),
                    new XAttribute("priority", "3"),
                    new XAttribute("uuid", Guid.NewGuid().ToString()),
                    new XElement("parcel",
                        new XElement("content", 
                            new XAttribute("name", Path.GetFileNameWithoutExtension(clipArgs.ClipBase.Path)),
                            new XAttribute("type", "movie"),
                            new XAttribute("subject", "Job from Pipeline"),
                            HandoffTarget,
                            ConvertLabelsToMDML(clipArgs.ClipBase.Labels))),
                    new XElement("envelope",
                        new XAttribute("subject", "Job from Pipeline"),
                        new XElement("from"),
                        new XElement("to",
                            new XElement("account",
                                new XAttribute("address", ""),
                                new XAttribute("username", ((Value)settings[ParameterIDs.AccountName]).ValueString),
                                new XElement("factory",
                                    new XAttribute("name",  ((Value)settings[ParameterIDs.FactoryName]).ValueString))))));

                // Unlike label discovery, the submission runs synchronously on the caller's
                // thread, and nothing here catches its exceptions.
                String target = "http://" + ((Value)settings[ParameterIDs.Address]).ValueString + "/Procedure?method=submitMessage";
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                request.Method = "POST";
                request.ContentType = "text/xml";

                byte[] messageData = Encoding.UTF8.GetBytes(messageNode.ToString());
                // ContentLength must be set before the request stream is opened and must equal the
                // number of bytes written.
                request.ContentLength = messageData.Length;
                System.IO.Stream body = request.GetRequestStream();
                body.Write(messageData, 0, messageData.Length);

                // Blocks until the server replies, after the body has been written.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                XmlDocument content = new XmlDocument();
                content.XmlResolver = null;
                content.Load(response.GetResponseStream());
                response.Close();
            }
            #endregion
        }

        public List<Label> CustomMetadata
        {
            get { return customMetadata; }
        }

        public Brush SmallIcon
        {
            get 
            {
                return smallIcon;
            }
        }

        /// <summary>
        /// The editor's view model wraps the Publish passed in, not this plugin's own settings
        /// field.
        /// </summary>
        public FrameworkElement GetSettingsEditor(Publish settings)
        {
            FlipFactoryAddInViewModel vm = new FlipFactoryAddInViewModel(settings);

            FrameworkElement editor = new FlipFactoryAddInView
            {
                DataContext = vm
            };

            return editor;
        }

        public Publish Settings
        {
            get
            {
                return settings;
            }
            // A null value is ignored. A new value starts label discovery again, and
            // customMetadata keeps its old contents until both new replies have arrived.
            set
            {
                if (value != null)
                {
                    settings = value;
                    DiscoverLabels();
                }
            }
        }
        #endregion

        public string Name
        {
            get { return pluginName; }
        }

        public Version Version
        {
            get { return version; }
        }

        /// <summary>
        /// When the last instance is disposed, the shared browser is closed and cleared, so a later
        /// constructor creates a fresh one.
        /// </summary>
        public void Dispose()
        {
            browserReferenceCount--;
            if (browserReferenceCount == 0)
            {
                flipFactoryServiceBrowser.Close();
                flipFactoryServiceBrowser = null;
            }

            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Treats two label elements as equal when their uuid attribute strings match exactly. An
    /// element without a uuid equals nothing and hashes to 0.
    /// </summary>
    internal class LabelComparer : IEqualityComparer<XElement>
    {
        public bool Equals(XElement x, XElement y)
        {
            if (x.Attribute("uuid") == null || y.Attribute("uuid") == null)
            {
                return false;
            }
            else
            {
                return x.Attribute("uuid").Value.Equals(y.Attribute("uuid").Value);
            }
        }

        public int GetHashCode(XElement x)
        {
            if (x.Attribute("uuid") == null)
            {
                return 0;
            }
            else
            {
                return x.Attribute("uuid").Value.GetHashCode();
            }
        }
    }
    #region FlipFactoryServiceBrowser for service discovery
    /// <summary>
    /// Runs multicast DNS discovery of HTTP services and keeps matching ones in flipFactories,
    /// updated from the browser's events.
    /// </summary>
    public class FlipFactoryServiceBrowser
    {
        private FlipFactoryServiceList flipFactories = new FlipFactoryServiceList();
        private MulticastDnsNetServiceBrowser browser;

        public FlipFactoryServiceBrowser()
        {
            // Takes the first unicast address of each interface that is up and has at least one;
            // the browser is given these addresses.
            IPAddress[] addrs = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().UnicastAddresses.Count() > 0)
                .Select(n => n.GetIPProperties().UnicastAddresses.First().Address).ToArray();

            // Instanciate a Mdns browser.
            this.browser = new MulticastDnsNetServiceBrowser(NetService.ServiceTypeHttp, 0, addrs);

            // Setup event handlers.
            this.browser.ServiceAdded += FlipFactoryServiceAdded;
            this.browser.ServiceRemoved += FlipFactoryServiceRemoved;
            this.browser.ServiceResolved += FlipFactoryServiceResolved;
            this.browser.ServiceChanged += FlipFactoryServiceChanged;

            // Start browsing (async)
            this.browser.Browse();
        }

        /// <summary>
        /// Finalization closes the browser if no one did so first.
        /// </summary>
        ~FlipFactoryServiceBrowser()
        {
            this.Close();
        }

        /// <summary>
        /// Sends another multicast query so that services already on the network announce
        /// themselves again.
        /// </summary>
        public void Refresh()
        {
            this.browser.MulticastQuery();
        }

        /// <summary>
        /// Disposes the browser and every listed service. The browser reference is cleared, so a
        /// second call skips the browser.
        /// </summary>
        public void Close()
        {
            if (this.browser != null)
            {
                this.browser.Dispose();
            }

            if (this.flipFactories != null)
            {
                this.flipFactories.Dispose();
            }

            this.browser = null;
        }

        public MulticastDnsNetServiceBrowser Browser
        {
            get
            {
                return this.browser;
            }
            set
            {
                this.browser = value;
            }
        }

        public FlipFactoryServiceList FlipFactories
        {
            get
            {
                return this.flipFactories;
            }
            set
            {
                this.flipFactories = value;
            }
        }

        /// <summary>
        /// Adds a service only if it isn't already listed and its name starts with "FlipFactory".
        /// Address resolution is started first; its result arrives later through
        /// FlipFactoryServiceResolved.
        /// </summary>
        internal void FlipFactoryServiceAdded(Object sender, NetServiceEventArgs args)
        {
            if (this.flipFactories.Find(args.Service) == null && args.Service.Name.StartsWith("FlipFactory"))
            {
                args.Service.ResolveIPAddressAsynchronously();
                this.flipFactories.Add(args.Service);
            }
        }

        /// <summary>
        /// Matches by name rather than by service object, so every entry sharing the removed name
        /// goes. Entries are collected first because removing inside the foreach would invalidate
        /// the enumerator.
        /// </summary>
        void FlipFactoryServiceRemoved(Object sender, NetServiceEventArgs args)
        {
            List<FlipFactoryService> flipFactoriesToRemove = new List<FlipFactoryService>();
            foreach (FlipFactoryService flipFactory in this.flipFactories)
            {
                if (flipFactory.Name == args.Service.Name)
                {
                    flipFactoriesToRemove.Add(flipFactory);
                }
            }
            foreach (FlipFactoryService removeFlipFactory in flipFactoriesToRemove)
            {
                this.flipFactories.Remove(removeFlipFactory);
            }
        }

        /// <summary>
        /// Raises change notifications for Host and Port so bound views read the newly resolved
        /// values. Services not in the list are ignored.
        /// </summary>
        void FlipFactoryServiceResolved(Object sender, NetServiceEventArgs args)
        {
            FlipFactoryService flipFactory = this.flipFactories.Find(args.Service);

            if (flipFactory != null)
            {
                flipFactory.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Host"));
                flipFactory.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Port"));
            }
        }

        void FlipFactoryServiceChanged(Object sender, NetServiceEventArgs args)
        {
        }

    }

    /// <summary>
    /// Wraps a NetService. Each property reads through to the service on every access, so values
    /// change once resolution completes.
    /// </summary>
    public class FlipFactoryService : IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        ///		Event raised when a property on this net service has been changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private NetService service;

        #region Constructors

        public FlipFactoryService(NetService service)
        {
            this.service = service;
        }

        #endregion

        #region Properties

        public NetService Service
        {
            get
            {
                return this.service;
            }
        }

        public String Name
        {
            get
            {
                return this.service.Name;
            }
        }

        public String Host
        {
            get
            {
                return this.service.Host;
            }
        }

        public Int32 Port
        {
            get
            {
                return this.service.Port;
            }
        }

        public IPAddress IPAddress
        {
            get
            {
                return this.service.IPAddress;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///		Force the <see cref="PropertyChanged"/> event to be invoked.
        /// </summary>
        /// <param name="args">Arguments to pass to subscribers of the event.</param>
        public void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // With no subscribers, the event is null and nothing is raised.
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, args);
        }
        
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// List controls that display items through ToString show the service name.
        /// </summary>
        public override String ToString()
        {
            return this.Name;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        ///		Dispose of this object
        /// </summary>
        public void Dispose()
        {
            // Disposing the wrapper also disposes the NetService it holds.
            this.service.Dispose();
        }

        #endregion
    }

    /// <summary>
    ///		ObservableCollection of FlipFactoryService objects
    /// </summary>
    public class FlipFactoryServiceList : ObservableCollection<FlipFactoryService>, IDisposable
    {
        #region Construction

        public FlipFactoryServiceList()
        {
        }

        #endregion

        #region Methods
        /// <summary>
        ///		Find a specified FlipFactoryService object in the collection.
        /// </summary>
        /// <param name="service">The service to find.</param>
        /// <returns>The FlipFactoryService if found, null if it is not.</returns>
        public FlipFactoryService Find(NetService service)
        {
            // Locking on the collection itself serializes Find, Add and Remove. Remove calls Find
            // while holding the lock, which works because Monitor locks are reentrant.
            lock (this)
            {
                foreach (FlipFactoryService flipFactory in this)
                {
                    // Matches by NetService.Equals, so a new service object that compares equal is
                    // found.
                    if (flipFactory.Service.Equals(service))
                    {
                        return flipFactory;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///		Add a FlipFactory object to the collection for a specified net service.
        /// </summary>
        /// <param name="service">The FlipFactory service to add.</param>
        public void Add(NetService service)
        {
            // This overload takes a NetService and wraps it, alongside the inherited Add that
            // takes a FlipFactoryService.
            lock (this)
            {
                FlipFactoryService flipFactory = new FlipFactoryService(service);
                base.Add(flipFactory);
            }
        }

        /// <summary>
        ///		Remove a FlipFactory object for a specified NetService from the list.
        /// </summary>
        /// <param name="service">The NetService for which the FlipFactory object is to be removed.</param>
        public Boolean Remove(NetService service)
        {
            Boolean ret;
            lock (this)
            {
                FlipFactoryService flipFactory = this.Find(service);
                // If no entry matches, Find returns null and base.Remove(null) returns false.
                ret = base.Remove(flipFactory);
            }
            return ret;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes each wrapped service but leaves the entries in the collection.
        /// </summary>
        public void Dispose()
        {
            foreach (FlipFactoryService flipFactory in this)
            {
                flipFactory.Dispose();
            }
        }
        #endregion
        
    }
    #endregion
}
