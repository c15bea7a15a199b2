/*
 * Keeps a PipelineServiceList in step with the pipelines found on the network. Up to three
 * browsers feed it: the Bonjour browser when the Windows "Bonjour Service" is running, otherwise
 * an in-process multicast DNS browser on port 5353, plus an HTTP browser fed from a
 * semicolon-separated static address list. The constructor enables them from the current
 * OptionsModel. All the browsers report through the same three handlers. Those handlers re-post
 * themselves to this DependencyObject's dispatcher thread before touching the list. A network
 * address change restarts only the multicast DNS browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Net;

namespace Obratia.Soa.Application.Pipeline
{
    /**
    Encapsulation of the network service browsers that locate pipelines and 
    updates the PipelineServiceList collection
    */
    public class PipelineServiceBrowser : DependencyObject
    {
        #region Methods
        public PipelineServiceBrowser()
        {
            // The list is created before any browser starts, because a started browser may raise
            // events that the handlers apply to it.
            pipelines = new PipelineServiceList(this);
            Obratia.Soa.Application.Pipeline.Model.OptionsModel optionsModel = Obratia.Soa.Application.Pipeline.Model.MainModel.OptionsModel;
            SetMulticastDnsUtilization(optionsModel.UseBonjour);
            SetHttpBrowserUtilization(optionsModel.StaticPipelineList);
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(NetworkChange_NetworkAddressChanged);
        }
        ~PipelineServiceBrowser()
        {
            Close();
        }
        
        /// <summary>
        /// Catches NetworkChange events so that the PipelineServiceBrowser can be reinitialized when a network interface
        /// becomes available. This handles the case where a network cable gets reconnected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            // Turning the browsers off and on disposes both mDNS-based browsers and rebuilds them
            // from the current interface addresses; while the Bonjour browser is in use this field
            // is null, so nothing is restarted.
            if (multicastDnsBrowser != null)
            {
                SetMulticastDnsUtilization(false);
                SetMulticastDnsUtilization(true);
            }
        }

        /// <summary>
        /// Configures the PipelineServiceBrowser to use or not use Bonjour to locate pipelines.
        /// </summary>
        /// <param name="useBonjour"></param>
        public void SetMulticastDnsUtilization(bool useBonjour)
        {
            // The entry test looks only at the multicast DNS browser field.
            if (useBonjour && multicastDnsBrowser == null)
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                // Only interfaces that are up and have at least one unicast address are kept.
                IEnumerable<NetworkInterface> UpRunningInterfaces = from n in interfaces
                    where n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().UnicastAddresses.Count() > 0
                    select n;

                // Each interface maps to a sequence holding only its IPv4 unicast addresses.
                IEnumerable<IEnumerable<UnicastIPAddressInformation>> unicastIpInfos =
                    from n in UpRunningInterfaces
                    select from a in n.GetIPProperties().UnicastAddresses
                    where a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                    select a;

                List<IPAddress> activeInterfaces = new List<IPAddress>();
                foreach (IEnumerable<UnicastIPAddressInformation> ipAddressInformation in unicastIpInfos)
                {
                    // Only the first IPv4 address of each interface is used, and an interface that
                    // has only IPv6 addresses gives an empty sequence and is skipped.
                    if (ipAddressInformation != null && ipAddressInformation.Count() > 0)
                        activeInterfaces.Add(ipAddressInformation.First().Address);
                }
                
                IPAddress[] interfaceAddrs = null;
                if (activeInterfaces != null && activeInterfaces.Count > 0)
                {
                    // Loopback addresses are dropped, so the array can be empty when loopback was
                    // the only match.
                    interfaceAddrs = (from n in (IEnumerable<IPAddress>)activeInterfaces where !IPAddress.IsLoopback(n) select n).ToArray();
                }
                else
                {
                    // When no interface qualifies, the array has one element, and that element is
                    // null.
                    interfaceAddrs = new IPAddress[1];
                }
                // The service is matched by its service name, and the Bonjour browser is tried
                // only if that service is running.
                System.ServiceProcess.ServiceController svc = (from s in System.ServiceProcess.ServiceController.GetServices() where s.ServiceName == "Bonjour Service" select s).FirstOrDefault();
                if (svc != null && svc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    try
                    {
                        bonjourBrowser = new BonjourNetServiceBrowser(Obratia.Soa.Net.NetService.ServiceTypeRtsp);
                        bonjourBrowser.ServiceAdded += new NetServiceEventHandler(PipelineServiceAdded);
                        bonjourBrowser.ServiceRemoved += new NetServiceEventHandler(PipelineServiceRemoved);
                        bonjourBrowser.ServiceChanged += new NetServiceEventHandler(PipelineServiceChanged);
                        
                        bonjourBrowser.Browse();
                    }
                    catch (Exception)
                    {
                        // Any failure while creating or starting the Bonjour browser clears the
                        // field, so the multicast DNS fallback below runs.
                        bonjourBrowser = null;
                    }
                }
                // The interface addresses gathered above are used only by this fallback browser.
                if (bonjourBrowser == null)
                {
                    multicastDnsBrowser = new MulticastDnsNetServiceBrowser(Obratia.Soa.Net.NetService.ServiceTypeRtsp,
                        5353, interfaceAddrs);
                    multicastDnsBrowser.ServiceAdded += new NetServiceEventHandler(PipelineServiceAdded);
                    multicastDnsBrowser.ServiceRemoved += new NetServiceEventHandler(PipelineServiceRemoved);
                    multicastDnsBrowser.ServiceChanged += new NetServiceEventHandler(PipelineServiceChanged);
                    multicastDnsBrowser.Browse();
                }
            }
            
            // Disabling tears down whichever mDNS-based browser exists and unhooks the handlers
            // added when it was built.
            if (useBonjour == false && multicastDnsBrowser != null)
            {
                multicastDnsBrowser.Dispose();
                multicastDnsBrowser.ServiceAdded -= new NetServiceEventHandler(PipelineServiceAdded);
                multicastDnsBrowser.ServiceRemoved -= new NetServiceEventHandler(PipelineServiceRemoved);
                multicastDnsBrowser.ServiceChanged -= new NetServiceEventHandler(PipelineServiceChanged);
                multicastDnsBrowser = null;
            }
            if (useBonjour == false && bonjourBrowser != null)
            {
                bonjourBrowser.Dispose();
                bonjourBrowser.ServiceAdded -= new NetServiceEventHandler(PipelineServiceAdded);
                bonjourBrowser.ServiceRemoved -= new NetServiceEventHandler(PipelineServiceRemoved);
                bonjourBrowser.ServiceChanged -= new NetServiceEventHandler(PipelineServiceChanged);
                bonjourBrowser = null;
            }
        }

        /// <summary>
        /// Configures the PipelineServiceBrowser to use an HTTP pipeline list
        /// </summary>
        /// <param name="staticPipelineList"></param>
        public void SetHttpBrowserUtilization(string staticPipelineList)
        {
            // A list that is only whitespace counts as empty and goes to the teardown branch
            // below.
            if (staticPipelineList != null && staticPipelineList.Trim().Length > 0)
            {
                if (httpBrowser == null)
                {
                    // The HTTP browser is created and started once; later calls reuse it and only
                    // add addresses.
                    httpBrowser = new HTTPNetServiceBrowser(Obratia.Soa.Net.NetService.ServiceTypeHttp, 80);
                    httpBrowser.ServiceAdded += new NetServiceEventHandler(PipelineServiceAdded);
                    httpBrowser.ServiceRemoved += new NetServiceEventHandler(PipelineServiceRemoved);
                    httpBrowser.ServiceChanged += new NetServiceEventHandler(PipelineServiceChanged);
                    httpBrowser.Browse();
                }

                // Empty entries, such as the one after a trailing semicolon, are skipped.
                // IPAddress.Parse throws FormatException for an invalid entry, and that exception
                // leaves this method and the constructor after the browser has already started.
                string[] ipAddressStrings = staticPipelineList.Split(';');
                IEnumerable<IPAddress> ipAddresses = (from s in ipAddressStrings where s.Length > 0 
                                                      select IPAddress.Parse(s));

                // Distinct drops repeated addresses within this call. This method never removes
                // addresses added by earlier calls, except by disposing the whole browser when the
                // list is empty.
                foreach (IPAddress ipAddress in ipAddresses.Distinct())
                {
                    httpBrowser.Add(ipAddress);
                }
            }

            if (staticPipelineList == null || staticPipelineList.Trim().Length == 0)
            {
                if (httpBrowser != null)
                {
                    httpBrowser.Dispose();
                    httpBrowser.ServiceAdded -= new NetServiceEventHandler(PipelineServiceAdded);
                    httpBrowser.ServiceRemoved -= new NetServiceEventHandler(PipelineServiceRemoved);
                    httpBrowser.ServiceChanged -= new NetServiceEventHandler(PipelineServiceChanged);
                    httpBrowser = null;
                }
            }

        }

        /**
        Frees memory and releases resources associated with this collection
        */
        public void Close()
        {
            if (multicastDnsBrowser != null)
            {
                // Close can also run from the finalizer, so each browser is checked for null
                // before it is disposed.
                multicastDnsBrowser.Dispose();
                multicastDnsBrowser = null;
            }
            if (bonjourBrowser != null)
            {
                bonjourBrowser.Dispose();
                bonjourBrowser = null;
            }
            if (httpBrowser != null)
            {
                httpBrowser.Dispose();
            }
            if (pipelines != null)
            {
                // The list is disposed but the field keeps the reference.
                pipelines.Dispose();
            }
        }

        /**
        Forces a new probe cycle on the browser
        */
        public void Refresh()
        {
            if (multicastDnsBrowser != null)
            {
                // Only the multicast DNS browser is asked to probe again; the Bonjour and HTTP
                // browsers are not.
                multicastDnsBrowser.Refresh();
            }
        }
        #endregion

        #region Properties
        /**
        Provides access to the assorted network browser
        */
        public MulticastDnsNetServiceBrowser Browser
        {
            get
            {
                return multicastDnsBrowser;
            }
            set
            {
                // The setter only replaces the field; it neither disposes the previous browser nor
                // wires handlers to the new one.
                multicastDnsBrowser = value;
            }
        }

        /**
        Provides access to the pipeline collection
        */
        public PipelineServiceList Pipelines
        {
            get
            {
                return pipelines;
            }
            set
            {
                pipelines = value;
            }
        }
        #endregion

        #region Events
        /**
        Triggered when a network observer locates a new pipeline
        */
        internal void PipelineServiceAdded(object sender, NetServiceEventArgs args)
        {
            // CheckAccess is true only on the dispatcher thread that owns this object, which is
            // the only thread where the list is changed.
            if (this.CheckAccess())
            {
                // Find guards against adding the same service twice when more than one browser
                // reports it.
                if (pipelines.Find(args.Service) == null)
                {
                    pipelines.Add(args.Service);
                }
            }
            else
            {
                NetServiceEventHandler handler =

                    new NetServiceEventHandler(PipelineServiceAdded);
                // BeginInvoke queues this same handler on the owning thread without waiting for
                // it, and there CheckAccess succeeds.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, handler,
                    sender, args);
            }
        }
        /**
        Triggered when a network observer locates a disappearing pipeline
        */
        void PipelineServiceRemoved(object sender, NetServiceEventArgs args)
        {
            if (this.CheckAccess())
            {
                // Matches are gathered first and removed afterwards, because removing during the
                // foreach would break the enumeration. Every entry whose name matches is removed.
                List<PipelineService> services = new List<PipelineService>();
                foreach (PipelineService service in pipelines)
                {
                    if (service.Service.Name == args.Service.Name)
                    {
                        services.Add(service);
                    }
                }
                foreach (PipelineService service in services)
                {
                    pipelines.Remove(service);
                }
            }
            else
            {
                NetServiceEventHandler handler =

                    new NetServiceEventHandler(PipelineServiceRemoved);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, handler,
                    sender, args);
            }
        }
        /**
        Triggered when a network observer reports a change to a pipeline in the collection
        */
        void PipelineServiceChanged(object sender, NetServiceEventArgs args)
        {
            if (this.CheckAccess())
            {
                // A change for a service that is not in the list is ignored rather than added.
                PipelineService service = pipelines.Find(args.Service);

                if (service != null)
                    service.Update();
            }
            else
            {
                NetServiceEventHandler handler =

                    new NetServiceEventHandler(PipelineServiceChanged);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, handler,
                    sender, args);
            }
        }
        #endregion

        #region Data Members
        /// <summary>
        /// This field is null when discovery is off or when the Bonjour browser is the one in use.
        /// </summary>
        MulticastDnsNetServiceBrowser multicastDnsBrowser;

        BonjourNetServiceBrowser bonjourBrowser;

        HTTPNetServiceBrowser httpBrowser;

        /// <summary>
        /// This list is created in the constructor and disposed by Close.
        /// </summary>
        PipelineServiceList pipelines;
        #endregion
    }
}
