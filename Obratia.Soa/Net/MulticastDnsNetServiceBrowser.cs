using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// Browses for NetServices with its own multicast DNS queries (RFC 6762), for use where no
    /// Bonjour service runs. Answers are read with MulticastDNSPacket: a PTR answer for the
    /// browsed type adds a service, one with a TTL of 0 removes it, and SRV, A and TXT answers fill
    /// in and update the services already known. The query is repeated every minute, and a
    /// service not announced again within its TTL is removed.
    /// </summary>
    public class MulticastDnsNetServiceBrowser : NetServiceBrowser
    {
        internal const int AddressRecord = 1;
        internal const int PointerRecord = 12;
        internal const int ServiceRecord = 33;

        private static readonly IPEndPoint group = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);

        private int port;
        private IPAddress[] interfaceAddresses;
        private Socket socket;
        private Thread thread;

        /// <param name="serviceType">Type is the service type to browse for, for example "_rtsp._tcp".</param>
        /// <param name="port">Local port: 5353 receives every multicast answer, 0 only answers sent back to it.</param>
        /// <param name="interfaceAddresses">IPv4 addresses of the interfaces to query on; a null entry means the default one.</param>
        public MulticastDnsNetServiceBrowser(string serviceType, int port, IPAddress[] interfaceAddresses)
            : base(serviceType)
        {
            this.port = port;
            this.interfaceAddresses = interfaceAddresses;
            this.Domain = "local";
        }

        ~MulticastDnsNetServiceBrowser()
        {
            Dispose();
        }

        private IEnumerable<IPAddress> Interfaces
        {
            get
            {
                return (interfaceAddresses ?? new IPAddress[1])
                    .Select(a => a ?? IPAddress.Any)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
        }

        public override void Browse()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Bind(new IPEndPoint(IPAddress.Any, port));

            foreach (IPAddress address in Interfaces)
            {
                try
                {
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group.Address, address));
                }
                catch (SocketException)
                {
                    // An interface without multicast is left out.
                }
            }

            thread = new Thread(new ThreadStart(Receive));
            thread.IsBackground = true;
            thread.Start();

            MulticastQuery();
        }

        /// <summary>
        /// Forces a new probe cycle.
        /// </summary>
        public void Refresh()
        {
            MulticastQuery();
        }

        /// <summary>
        /// Asks every interface for the services of the browsed type.
        /// </summary>
        public void MulticastQuery()
        {
            Query(this.Type + "." + this.Domain, PointerRecord);
        }

        /// <summary>
        /// Sends one question for name and record type to the multicast DNS group.
        /// </summary>
        internal void Query(string name, int type)
        {
            Socket socket = this.socket;

            if (socket == null)
            {
                return;
            }

            MemoryStream packet = new MemoryStream();
            // Identifier and flags 0, one question, no records.
            packet.Write(new byte[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 }, 0, 12);
            foreach (string label in name.TrimEnd('.').Split('.'))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(label);
                packet.WriteByte((byte)bytes.Length);
                packet.Write(bytes, 0, bytes.Length);
            }
            packet.Write(new byte[] { 0, 0, (byte)type, 0, 1 }, 0, 5);

            foreach (IPAddress address in Interfaces)
            {
                try
                {
                    if (!address.Equals(IPAddress.Any))
                    {
                        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, address.GetAddressBytes());
                    }
                    socket.SendTo(packet.ToArray(), group);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Receive loop: handles each datagram, removes expired services and repeats the query
        /// every minute, until the socket is closed.
        /// </summary>
        private void Receive()
        {
            byte[] buffer = new byte[9000];
            DateTime next = DateTime.UtcNow.AddMinutes(1);

            try
            {
                while (socket != null)
                {
                    if (socket.Poll(1000000, SelectMode.SelectRead))
                    {
                        EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        int count = socket.ReceiveFrom(buffer, ref remote);
                        ProcessPacket(buffer, count);
                    }

                    Expire();

                    if (DateTime.UtcNow > next)
                    {
                        next = DateTime.UtcNow.AddMinutes(1);
                        MulticastQuery();
                    }
                }
            }
            catch (Exception x)
            {
                // Dispose closes the socket, which ends the loop here.
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, x, "MulticastDnsNetServiceBrowser.Receive");
            }
        }

        /// <summary>
        /// Handles one received DNS packet.
        /// </summary>
        protected void ProcessPacket(byte[] buffer, int length)
        {
            MulticastDNSPacket packet = new MulticastDNSPacket(buffer, length);
            string key = this.Type + "." + this.Domain;
            string full = packet.GetDomainName(key);

            if (full != null && full.EndsWith("." + key, StringComparison.OrdinalIgnoreCase))
            {
                MulticastDnsNetService service = Find(full);
                int ttl = packet.GetTTL(key);

                if (ttl == 0)
                {
                    // A goodbye.
                    if (service != null)
                    {
                        Remove(service);
                    }
                }
                else
                {
                    if (service == null)
                    {
                        service = new MulticastDnsNetService(this, full.Substring(0, full.Length - key.Length - 1), this.Type, this.Domain, null, -1, null, -1);
                        service.Expiry = DateTime.UtcNow.AddSeconds(ttl);
                        Update(service, packet, full);

                        lock (services)
                        {
                            services.Add(service);
                        }

                        this.OnServiceAdded(new NetServiceEventArgs(service));
                    }
                    else
                    {
                        service.Expiry = DateTime.UtcNow.AddSeconds(ttl);
                    }
                }
            }

            foreach (MulticastDnsNetService service in Known())
            {
                Update(service, packet, service.Name + "." + key);
            }
        }

        /// <summary>
        /// Takes what the packet says about the service: SRV gives host and port, the host's A
        /// record the address (raising ServiceResolved), TXT a new text record (raising
        /// ServiceChanged when it differs).
        /// </summary>
        private void Update(MulticastDnsNetService service, MulticastDNSPacket packet, string full)
        {
            string host = packet.GetHostName(full);
            if (host != null)
            {
                service.SetHost(host, packet.GetHostPort(full));
            }

            IPAddress address = (service.Host == null) ? null : packet.GetIpAddress(service.Host);
            if (address != null && !address.Equals(service.IPAddress))
            {
                service.SetAddress(address);
                this.OnServiceResolved(new NetServiceEventArgs(service));
            }

            byte[] record = packet.GetTextRecord(full);
            if (record != null && (service.Record == null || !record.SequenceEqual(service.Record)))
            {
                service.UpdateTextRecord(record);
            }
        }

        private List<MulticastDnsNetService> Known()
        {
            lock (services)
            {
                return services.OfType<MulticastDnsNetService>().ToList();
            }
        }

        private MulticastDnsNetService Find(string full)
        {
            string key = this.Type + "." + this.Domain;
            return Known().Find(s => (s.Name + "." + key).Equals(full, StringComparison.OrdinalIgnoreCase));
        }

        private void Remove(MulticastDnsNetService service)
        {
            lock (services)
            {
                services.Remove(service);
            }

            this.OnServiceRemoved(new NetServiceEventArgs(service));
            service.Dispose();
        }

        private void Expire()
        {
            foreach (MulticastDnsNetService service in Known())
            {
                if (service.Expiry < DateTime.UtcNow)
                {
                    Remove(service);
                }
            }
        }

        /// <summary>
        /// Closes the socket, which ends the receive loop, and disposes the services.
        /// </summary>
        public override void Dispose()
        {
            Socket socket = this.socket;
            this.socket = null;

            if (socket != null)
            {
                socket.Close();
            }

            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
            thread = null;

            lock (services)
            {
                foreach (NetService service in services)
                {
                    service.Dispose();
                }

                services.Clear();
            }

            GC.SuppressFinalize(this);
        }
    }
}
