using System;
using Obratia.Soa.Net;


namespace Obratia.Soa.Application.Pipeline
{
    // In a new thread, run the pipeline service browser.
    public class PopulatePipelinesOnThread
    {
      PipelineServiceBrowser _serviceBrowser = null;

      public PopulatePipelinesOnThread(PipelineServiceBrowser serviceBrowser) 
      {
        _serviceBrowser = serviceBrowser;
      }
      
      /// <summary>
      /// Subscribes before calling Browse so services found at once still raise ServiceAdded; any
      /// exception from the start-up is swallowed, and a null browser does nothing.
      /// </summary>
      public void Run()
      {        
        try
        {
          if(_serviceBrowser != null)
          {
            _serviceBrowser.Browser.ServiceAdded += new NetServiceEventHandler(Browser_ServiceAdded);
            _serviceBrowser.Browser.Browse();
          }
        }
        catch(Exception) { }
      }

      private void Browser_ServiceAdded(object sender, NetServiceEventArgs args)
      {
        args.Service.ResolveIPAddressAsynchronously(); // We need this so columns are sorted properly (by IP address).
        // Forwards the original sender and args without waiting for the address lookup to finish.
        _serviceBrowser.PipelineServiceAdded(sender, args);
      }
    }
}
