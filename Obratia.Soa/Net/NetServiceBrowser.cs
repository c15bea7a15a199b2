using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// Arguments for service found event handlers.
    /// </summary>
    public class NetServiceEventArgs : EventArgs
    {
        private NetService service;

        /// <summary>
        /// Initialise the event arguments.
        /// </summary>
        /// <param name="service">The service that was found.</param>
        public NetServiceEventArgs(NetService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Gets the service that was found.
        /// </summary>
        public NetService Service
        {
            get { return service; }
        }
    }

    /// <summary>
    /// Browses for NetServices.
    /// </summary>
    public abstract class NetServiceBrowser : IDisposable
    {
        private string type;
        private string domain;

        /// <summary>
        /// Occurs when a service is found with the type and domain requested.
        /// </summary>
        public event NetServiceEventHandler ServiceAdded;

        /// <summary>
        /// Occurs when a service is removed with the type and domain requested.
        /// </summary>
        public event NetServiceEventHandler ServiceRemoved;

        /// <summary>
        /// Occurs when a service has been resolved. Resolving a service gives us the
        /// hostname, port and text records.
        /// </summary>
        public event NetServiceEventHandler ServiceResolved;

        /// <summary>
        /// Occurs when a service has been changed.
        /// </summary>
        public event NetServiceEventHandler ServiceChanged;

        /// <summary>
        /// Initialise the browser
        /// </summary>
        /// <param name="type">Type is the service type to browse for, for example "_http._tcp".</param>
        public NetServiceBrowser(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// Gets the service type being browsed.
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// Gets or sets the domain to browse for services on.
        /// </summary>
        public string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        /// <summary>
        /// Shared by browser callbacks, the polling thread and Dispose; additions and removals lock
        /// on this list.
        /// </summary>
        protected List<NetService> services = new List<NetService>();

        /// <summary>
        /// Starts browsing for services.
        /// </summary>
        public abstract void Browse();

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Dispatches the ServiceAdded event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected void OnServiceAdded(NetServiceEventArgs args)
        {
            NetServiceEventHandler handler = this.ServiceAdded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Dispatches the ServiceRemoved event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected void OnServiceRemoved(NetServiceEventArgs args)
        {
            NetServiceEventHandler handler = this.ServiceRemoved;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Dispatches the ServiceResolved event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected internal void OnServiceResolved(NetServiceEventArgs args)
        {
            NetServiceEventHandler handler = this.ServiceResolved;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Dispatches the ServiceChanged event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected internal void OnServiceChanged(NetServiceEventArgs args)
        {
            NetServiceEventHandler handler = this.ServiceChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>
    /// Browses for NetServices using Apple Bonjour.
    /// </summary>
    public class BonjourNetServiceBrowser : NetServiceBrowser
    {
        private DnsService browser;

        /// <summary>
        /// Initialises the browser.
        /// </summary>
        /// <param name="type">Type is the service type to browse for, for example "_http._tcp".</param>
        public BonjourNetServiceBrowser(string type)
            : base(type)
        {
        }

        /// <summary>
        /// Performs pre-end of life cleanup for the NetServiceBrowser.
        /// </summary>
        ~BonjourNetServiceBrowser()
        {
            // The finalizer calls the same Dispose, which touches other managed objects that may
            // already be finalized.
            Dispose();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            lock (services)
            {
                // dispose of services
                foreach (NetService service in services)
                {
                    service.Dispose();
                }
            }

            // Cleared outside the lock, so a callback adding a service at the same moment can race
            // with this.
            services.Clear();

            if (this.browser != null)
            {
                this.browser.Dispose();
            }

            this.browser = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts browsing for services. The browser spawns a thread and uses callbacks to indicate services that are
        /// Added, Removed or Resolved.
        /// </summary>
        public override void Browse()
        {
            browser = DnsService.Browse(this.Type, this.Domain, this.BrowseReply);
        }

        /// <summary>
        /// Event handler for the DNSServiceBrowse API browse reply. This is often in
        /// response to a browse request to browse for sevices, but can also occur when services are
        /// removed, added or modified.
        /// </summary>
        /// <param name="reference">The initial service reference. This is 0.</param>
        /// <param name="flags">DNSServiceFlags giving more information about the query.</param>
        /// <param name="index">If flags is set to the Add flag then 'index' is for identifying the interface to lookup the serviceName on.</param>
        /// <param name="error">Service Discovery error code.</param>
        /// <param name="name">DNSService name.</param>
        /// <param name="type">DNSService type.</param>
        /// <param name="domain">DNSService domain.</param>
        /// <param name="context">User supplied data.</param>
        private void BrowseReply(IntPtr reference, DnsServiceFlags flags, int index, DnsServiceError error, string name, string type, string domain, IntPtr context)
        {
            if (error != DnsServiceError.NoError)
            {
                return;
            }

            // Without the Add flag the reply means removal; removal matches on the service name
            // only.
            if ((flags & DnsServiceFlags.Add) != 0)
            {
                // if service added then resolve service
                BonjourNetService service = new BonjourNetService(this, index, name, type, domain);

                // notify listeners a service has been added.
                this.OnServiceAdded(new NetServiceEventArgs(service));

                lock (services)
                {
                    services.Add(service);
                }

                service.Resolve();
            }
            else
            {
                lock (services)
                {
                    // if service removed..
                    for (int i = 0; i < services.Count; i++)
                    {
                        if (services[i].Equals(name))
                        {
                            // notify listeners
                            this.OnServiceRemoved(new NetServiceEventArgs(services[i]));

                            // remove service from our list
                            services[i].Dispose();
                            // Steps the index back so the element that moves into this slot is
                            // still checked.
                            services.RemoveAt(i--);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Browses for NetServices by polling known addresses over HTTP.
    /// </summary>
    public class HTTPNetServiceBrowser : NetServiceBrowser
    {
        private List<System.Net.IPAddress> ipAddressList = new List<System.Net.IPAddress>();
        /// <summary>
        /// Signalled by Dispose to end the polling loop; the loop waits on it between rounds and
        /// after each address.
        /// </summary>
        private System.Threading.ManualResetEvent close = new System.Threading.ManualResetEvent(false); 

        /// <summary>
        /// Initialise the object.
        /// </summary>
        /// <param name="type">Type is the service type to browse for, for example "_http._tcp".</param>
        public HTTPNetServiceBrowser(string type, int port)
            : base(type)
        {            
        }

        /// <summary>
        /// Performs pre-end of life cleanup for the HTTPNetServiceBrowser.
        /// </summary>
        ~HTTPNetServiceBrowser()
        {
            Dispose();
        }

        public void Add(System.Net.IPAddress ipAddress)
        {
            lock (ipAddressList)
            {
                if (!ipAddressList.Contains(ipAddress))
                {
                    ipAddressList.Add(ipAddress);
                }
            }
        }

        /// <summary>
        /// Starts browsing for services. The browser spawns a thread and uses callbacks to indicate services that are
        /// Added or Removed.
        /// </summary>
        public override void Browse()
        {            
            System.Threading.Thread receiveThread = new System.Threading.Thread(new System.Threading.ThreadStart(Receive));
            receiveThread.Start();
        }

        /// <summary>
        /// Turns a space-separated string into TXT wire format: each entry becomes a length byte
        /// followed by its text. For example, "a=1 bb=2" gives 03 'a=1' 04 'bb=2', 9 bytes. Runs of
        /// spaces produce no empty entries.
        /// </summary>
        private byte[] GetBytesFromTxtRecordString(string txtRecord)
        {
            string[] txtRecordSplit = txtRecord.Split(new char[] { ' ' });

            string[] txtRecordArray = txtRecordSplit.Where(t => t.Length > 0).ToArray();

            UTF8Encoding utf8Encoding = new UTF8Encoding();
            byte[] txtRecordUtf8Array = new byte[txtRecordArray.Sum(t => t.Length + 1)];

            int i = 0;
            foreach (string recordEntry in txtRecordArray)
            {
                txtRecordUtf8Array[i++] = (byte)recordEntry.Length;
                // Sizes and lengths count characters, not UTF-8 bytes, so non-ASCII text is cut
                // short or makes the copy throw.
                System.Array.Copy(utf8Encoding.GetBytes(recordEntry), 0, txtRecordUtf8Array, i, recordEntry.Length);
                i += recordEntry.Length;
            }

            return txtRecordUtf8Array;
        }

        /// <summary>
        /// Polling loop: every 5 seconds each added address is pinged and, if it answers, its
        /// record is fetched over HTTP. The list is copied under the lock so addresses can be added
        /// while a round runs.
        /// </summary>
        private void Receive()
        {
            List<System.Net.IPAddress> ipAddresses = new List<System.Net.IPAddress>();

            do
            {
                lock (ipAddressList)
                {
                    ipAddresses = ipAddressList.ToList();
                }

                foreach (System.Net.IPAddress ipAddress in ipAddresses)
                {
                    try
                    {
                        System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();

                        Uri unitUrl = new Uri("http://" + ipAddress.ToString() + "/command.cgi?x-txt");

                        // Ping timeout is 500 ms; the XML fetch below has no explicit timeout.
                        System.Net.NetworkInformation.PingReply reply = ping.Send(unitUrl.Host, 500);

                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            System.Xml.Linq.XElement xmlDoc = System.Xml.Linq.XElement.Load(unitUrl.ToString());

                            string serviceName = xmlDoc.Attribute("pipeline").Value;
                            
                            string textRecord = xmlDoc.Value;

                            // Looked up by name without taking the lock.
                            MulticastDnsNetService service = services.Find((NetService s) => s.Name == serviceName) as MulticastDnsNetService;
                            if (service == null)
                            {                                
                                MulticastDnsNetService newBrowserServiceExists = new MulticastDnsNetService(this, serviceName, this.Type, this.Domain, ipAddress, RtspWebRequest.DefaultPort, ipAddress.ToString(), -1);
                                newBrowserServiceExists.UpdateTextRecord(this.GetBytesFromTxtRecordString(textRecord));

                                lock (services)
                                {
                                    services.Add(newBrowserServiceExists);
                                }

                                this.OnServiceAdded(new NetServiceEventArgs(newBrowserServiceExists));
                            }
                            else
                            {
                                // Only the part before "u=" is compared, so a record whose only
                                // change is the uptime that follows it does not count as an
                                // update.
                                int  indexUptime = textRecord.IndexOf("u=");
                                byte[] txtRecordArray = this.GetBytesFromTxtRecordString(textRecord);

                                bool newTxtMatchesOldTxt = false;
                                if (indexUptime > 2)
                                {
                                    // Stepping back one lines the index up with the wire-format
                                    // array, where each entry gains a length byte; the match is
                                    // only exact when "u=" is in the first entry past the first.
                                    indexUptime--;
                                    byte[] serviceRecord = service.Record;
                                    byte[] serviceRecordBeforeUptime = new byte[indexUptime];
                                    byte[] txtRecordBeforeUptime = new byte[indexUptime];
                                    System.Array.Copy(txtRecordArray, txtRecordBeforeUptime, indexUptime);
                                    // Throws if the stored record is shorter than the index; the
                                    // catch below then treats the device as gone.
                                    System.Array.Copy(serviceRecord, serviceRecordBeforeUptime, indexUptime);
                                    newTxtMatchesOldTxt = serviceRecordBeforeUptime.SequenceEqual(txtRecordBeforeUptime);
                                }
                                
                                if (!newTxtMatchesOldTxt)
                                {
                                    service.UpdateTextRecord(txtRecordArray);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // remove service(s) that don't reply
                        var matchingService = services.Find(s => s.IPAddress.Equals(ipAddress)) as MulticastDnsNetService;

                        if (matchingService != null)
                        {
                            lock (services)
                            {
                                services.Remove(matchingService);
                            }
                            this.OnServiceRemoved(new NetServiceEventArgs(matchingService));
                        }
                    }

                    // if close signaled then return immedietly
                    if (close.WaitOne(0))
                    {
                        break;
                    }
                }
            } while (!close.WaitOne(5000));
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public override void Dispose()
        {
            // Set first so the polling thread stops at its next check; it can still be mid-round
            // while services are cleared.
            close.Set();

            lock (services)
            {
                // dispose of services
                foreach (NetService service in services)
                {
                    this.OnServiceRemoved(new NetServiceEventArgs(service));
                    service.Dispose();
                }
            }

            services.Clear();

            GC.SuppressFinalize(this);
        }
    }
}
