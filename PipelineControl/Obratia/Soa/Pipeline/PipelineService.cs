using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Obratia.Soa.Application.Pipeline;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// A pipeline device found on the network. The device describes itself in its TXT record:
    /// f = video format (N, P, 1i, 1p, 7p), r = frame rate, p = presentation (comma-separated hex
    /// fields), s = state (first letter I idle, P capturing, X playing out, M monitoring),
    /// v = firmware version, u = uptime.
    /// </summary>
    public class PipelineService : IDisposable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private NetService service;

        public PipelineService(NetService service)
        {
            this.service = service;
        }

        public NetService Service
        {
            get { return this.service; }
        }

        public String Name
        {
            get { return this.service.Name; }
        }

        public IPAddress IPAddress
        {
            get { return this.service.IPAddress; }
        }

        public Int32 Port
        {
            get { return this.service.Port; }
        }

        public String Format
        {
            get { return this.service.GetValue("f", Encoding.UTF8); }
        }

        /// <summary>
        /// 0 when the record gives no rate.
        /// </summary>
        public Double FrameRate
        {
            get
            {
                Double frameRate;
                Double.TryParse(this.service.GetValue("r", Encoding.UTF8), NumberStyles.Float, CultureInfo.InvariantCulture, out frameRate);
                return frameRate;
            }
        }

        public String Presentation
        {
            get { return this.service.GetValue("p", Encoding.UTF8); }
        }

        public String State
        {
            get { return this.service.GetValue("s", Encoding.UTF8); }
        }

        public String Version
        {
            get { return this.service.GetValue("v", Encoding.UTF8); }
        }

        /// <summary>
        /// The name of this machine's network adapter that routes to the device, or null.
        /// </summary>
        public String NICName
        {
            get
            {
                NetworkInterface networkInterface = FindNetworkInterface();
                return networkInterface == null ? null : networkInterface.Name;
            }
        }

        /// <summary>
        /// Whether this machine's route table holds a route to the device.
        /// </summary>
        public Boolean IsRoutable
        {
            get { return FindNetworkInterface() != null; }
        }

        /// <summary>
        /// Called when the device's record changes: every property may have a new value.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(String.Empty));
        }

        public void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, args);
        }

        public override String ToString()
        {
            return this.Name;
        }

        public void Dispose()
        {
            this.service.Dispose();
        }

        private NetworkInterface FindNetworkInterface()
        {
            IPAddress address = this.IPAddress;
            return address == null ? null : MainModel.FindNetworkInterfaceForForwardDest(MainModel.IPAddressToUInt32(address));
        }
    }

    /// <summary>
    /// The pipeline devices found by a PipelineServiceBrowser.
    /// </summary>
    public class PipelineServiceList : ObservableCollection<PipelineService>, IDisposable
    {
        public PipelineServiceList(PipelineServiceBrowser owner)
        {
        }

        /// <summary>
        /// The entry for a service (services compare by name), or null.
        /// </summary>
        public PipelineService Find(NetService service)
        {
            lock (this)
            {
                foreach (PipelineService pipeline in this)
                {
                    if (pipeline.Service.Equals(service))
                    {
                        return pipeline;
                    }
                }
            }

            return null;
        }

        public void Add(NetService service)
        {
            lock (this)
            {
                base.Add(new PipelineService(service));
            }
        }

        /// <summary>
        /// Each service is disposed but stays in the collection.
        /// </summary>
        public void Dispose()
        {
            foreach (PipelineService pipeline in this)
            {
                pipeline.Dispose();
            }
        }
    }
}
