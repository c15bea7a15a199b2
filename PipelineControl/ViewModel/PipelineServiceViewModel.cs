/*
 * Wraps a pipeline service object for WPF binding, turning its state letters, format codes, hex
 * presentation value and address into display strings and a state brush. The PipelineService
 * setter moves the PropertyChanged subscription from the old service to the new one, and each
 * change the service raises is forwarded unchanged to this view model's listeners. While no
 * service is attached, every getter returns a fallback such as "Unknown", 0, an empty string,
 * false or a gray brush. Dispose, which the finalizer also calls, removes the subscription so the
 * service no longer holds a reference to this view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Pipeline;
using System.Globalization;
using System.Net;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    class PipelineServiceViewModel: BaseViewModel, IDisposable
    {
        /// <summary>
        /// The attached service; it starts as null, and every getter checks for null before using
        /// it.
        /// </summary>
        private Obratia.Soa.Pipeline.PipelineService _pipelineService = null;
        /// <summary>
        /// Holds the last name read from the service, or set directly, so Name still returns a
        /// value when no service is attached.
        /// </summary>
        private string _lastGoodName;

        public PipelineServiceViewModel(Obratia.Soa.Pipeline.PipelineService pipelineService)
        {
            PipelineService = pipelineService;
        }

        /// <summary>
        /// The finalizer calls Dispose so the service subscription is dropped even if Dispose was
        /// never called.
        /// </summary>
        ~PipelineServiceViewModel()
        {
            Dispose();
        }

        
        public Obratia.Soa.Pipeline.PipelineService PipelineService
        {
            get { return _pipelineService; }
            set
            {
                // The old service is unhooked first so that a replaced service no longer raises
                // events into this view model.
                if (_pipelineService != null)
                {
                    _pipelineService.PropertyChanged -= pipelineService_PropertyChanged;
                }

                _pipelineService = value;

                if (_pipelineService != null)
                {
                    _pipelineService.PropertyChanged += pipelineService_PropertyChanged;
                }

                // Only the state-derived properties are raised here; bindings to the other
                // properties refresh only when the service itself raises a change.
                OnPropertyChanged("State");
                OnPropertyChanged("StateText");
            }
        }


        public string Name 
        {
            get 
            {
                if (_pipelineService == null)
                {
                    return _lastGoodName;
                }

                // Reading Name refreshes the cached copy, so the fallback holds the latest name
                // seen.
                _lastGoodName = _pipelineService.Name;
                return _pipelineService.Name; 
            }

            // if PipelineServiceViewModel is constructed by deserialization, need a setter for Name
            set { _lastGoodName = value; }
        }


        public string StateText
        {
            get 
            { 
                if (_pipelineService == null || _pipelineService.State == null)
                {
                    return "Unknown";
                }

                string state = _pipelineService.State;

                // Only the first letter is checked, so a state of "Idle" displays as "Idling";
                // these letters match the ones State uses to pick a brush.
                if (state.StartsWith("I"))
                    return "Idling";
                if (state.StartsWith("P"))
                    return "Capturing";
                if (state.StartsWith("X"))
                    return "Playing Out";
                if (state.StartsWith("M"))
                    return "Monitoring";

                return "Unknown"; 
            }
        }


        //
        // Returns the version of the engine.
        //
        public string Version
        {
            get 
            {
                if (_pipelineService == null)
                {
                    return "Unknown";
                }

                return _pipelineService.Version; 
            }            
        }



        // 
        // Returns the presentation of the device
        //
        public string Presentation
        {
            get
            {
                if (_pipelineService != null && _pipelineService.Presentation != null)
                {
                    // Only the first comma-separated field is used.
                    string[] presentationParameters = _pipelineService.Presentation.Split(new[] {','});

                    if (presentationParameters.Length > 0)
                    {
                        // This stays 0 when TryParse fails, which gives "SD" rather than
                        // "Unknown". An int masked with the uint literal widens to long, so a
                        // negative int keeps its high bit: "80000000" parses to int.MinValue and
                        // gives "HD", while "1F" parses to 31 and gives "SD".
                        int presentationParam1;

                        // The presentation parameter returned from the service is a hex string.
                        // Parse will fail if the string contains a "0x" prefix.
                        int.TryParse(presentationParameters[0], NumberStyles.AllowHexSpecifier, null, out presentationParam1);

                        // Checks the high bit to determine whether it's HD or not.
                        if ((presentationParam1 & 0x80000000) > 0)
                            return "HD";

                        return "SD";
                    }
                }

                return "Unknown";
            }
        }


        //
        // Returns the format of the device.
        //
        public string Format
        {
            get 
            { 
                if (_pipelineService == null)
                {
                    return "Unknown";
                }

                string equip = String.Empty;
                double fps = _pipelineService.FrameRate;

                switch (_pipelineService.Format)
                {
                    case "N":
                        equip += "NTSC";
                        break;
                    case "P":
                        equip += "PAL";
                        break;
                    case "1i":
                        equip += "1080i@" + fps;
                        break;
                    case "1p":
                        equip += "1080p@" + fps;
                        break;
                    case "7p":
                        equip += "720p@" + fps;
                        break;
                }

                // Any other format code, including null, returns an empty string rather than
                // "Unknown".
                return equip;
            }            
        }


        //
        // Returns the IP address of the device.
        //
        public string IPAddress
        { 
            get
            {
                if (_pipelineService == null  ||  _pipelineService.IPAddress == null)
                {
                    return "Unknown";
                }

                return _pipelineService.IPAddress.ToString();
            }
        }


        //
        // Returns the device port.
        //
        public int Port
        {
            get
            {
                if (_pipelineService == null)
                {
                    // 0 stands for no attached service and cannot be told apart from a port of 0.
                    return 0;
                }

                return _pipelineService.Port;
            }
        }


        //
        // Returns the device NIC card's name.
        //


        public string NICName
        {
            get
            {
                string name = string.Empty;

                if (_pipelineService != null)
                {
                    // The service's value is passed through as is, so the empty default applies
                    // only when no service is attached.
                    name = _pipelineService.NICName;
                }

                return name;
            }
        }


        //
        // Determines whether there is a route established from this device to the EM Mac
        //
        public bool IsRoutable
        {
            get
            {
                if (_pipelineService == null)
                {
                    return false;
                }

                // Reads through the PipelineService property, which returns the same field checked
                // above.
                return PipelineService.IsRoutable;
            }
        }


        //
        // Returns the brush color for the current state.
        //
        public Brush State
        {
            get
            {
                if (_pipelineService == null)
                {
                    return Brushes.Gray;
                }

                string state = _pipelineService.State;

                // A service with no state gives no brush at all, unlike the gray used when no
                // service is attached.
                if (state == null)
                    return null;

                if (state.StartsWith("I"))
                    return Brushes.Green;
                if (state.StartsWith("P"))
                    return Brushes.DarkRed;
                if (state.StartsWith("X"))
                    return Brushes.DarkRed;
                if (state.StartsWith("M"))
                    return Brushes.DarkRed;

                // Any unrecognised state, including an empty string, shows yellow, while StateText
                // reports it as "Unknown".
                return Brushes.Yellow;
            }
        }


        //
        // Stuff for the UI Binding. 
        //
        private ICommand _updateRouteCommand = null;
        public ICommand UpdateRouteCommand
        {
            get
            {
                if (_updateRouteCommand == null)
                {
                    // The command is created once on first access and then reused; its parameter
                    // is ignored.
                    _updateRouteCommand = new RelayCommand(param => this.OnUpdateRoute());
                }

                return _updateRouteCommand;
            }
        }

        public void OnUpdateRoute()
        {
            // Gets the address of the service (usually 192.168.xxx.xxx) then 
            // creates a dynamic route from that address to the IP address of this computer:
            if (_pipelineService != null && _pipelineService.Service != null)
            {
                // The service's address is converted to a 32-bit value and passed to
                // MainModel.AddRoute with uint.MaxValue and the interface index the service
                // reports; nothing happens if there is no service or no underlying Service object.
                MainModel.AddRoute(MainModel.IPAddressToUInt32(_pipelineService.Service.IPAddress), uint.MaxValue, _pipelineService.Service.InterfaceIndex);

                // The state might change.
                OnPropertyChanged("IsRoutable");
            }
        }



        //
        // Update the ViewModel when PipelineService changes.
        //
        void pipelineService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event args are passed on unchanged, so only a view model property with the same
            // name as the service's raised one refreshes; derived properties such as StateText are
            // not raised by this path.
            OnPropertyChanged(e);
        }


        #region IDisposable Members

        public void Dispose()
        {
            if (_pipelineService != null)
            {
                // Only the handler is removed; the service reference itself is kept.
                _pipelineService.PropertyChanged -= pipelineService_PropertyChanged;
            }

            // This stops the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
