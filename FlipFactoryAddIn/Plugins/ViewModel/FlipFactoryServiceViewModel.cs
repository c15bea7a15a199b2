/*
 * Wraps a discovered FlipFactoryService for display, exposing its host, IP address and port. It
 * re-raises the service's property changes as its own so that bindings refresh.
 */
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    class FlipFactoryServiceViewModel : INotifyPropertyChanged
    {
	    private FlipFactoryService flipFactoryService;

        public FlipFactoryServiceViewModel(FlipFactoryService FlipFactoryService)
        {
            this.flipFactoryService = FlipFactoryService;
            this.flipFactoryService.PropertyChanged += new PropertyChangedEventHandler(FlipFactoryService_PropertyChanged);
        }

        public FlipFactoryService FlipFactoryService
        {
            get { return flipFactoryService; }
        }

        public string Host
        {
            get { return this.flipFactoryService.Host; }
        }

        public string IPAddress
        {
            get 
            {
                // A service whose IP address is not yet known shows Unknown instead of failing on
                // the null address.
                if (flipFactoryService.IPAddress == null)
                {
                    return "Unknown";
                }
                return this.flipFactoryService.IPAddress.ToString(); 
            }
        }

        public int Port
        {
            get { return this.flipFactoryService.Port; }
        }

        void FlipFactoryService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the same event arguments with this view model as sender, so a change to a
            // service property named like one here, such as Host, refreshes that binding.
            this.OnPropertyChanged(e);
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        #endregion

	}
}
