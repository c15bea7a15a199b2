/*
 * Polls a pipeline service over HTTP for diagnostic counters and exposes the results, and the
 * service's troubleshooting tools, to the view. When the document's EnableDiagnosticMonitor flag
 * is set, a timer sends a request every five seconds. The asynchronous reply is parsed from XML
 * into queue overrun text and heap figures, and change notifications are raised through the WPF
 * dispatcher. Commands open the service's web page, fetch its crash log into Notepad, or start
 * telnet on port 911. Dispose, or the finalizer, detaches the document handler and stops the
 * timer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;

using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Vocabulary;
using Process = System.Diagnostics.Process;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  /// This class contains properties that the main View can data bind to.
  /// </summary>
  public class DiagnosticMonitorViewModel : BaseViewModel, IDisposable
  {
    #region Data

    /// <summary>
    /// Every request targets the Service address of this model's Document; the constructor and
    /// Dispose cast that Document to Element to attach and detach the change handler.
    /// </summary>
    DocumentModel documentModel;

    /// <summary>
    /// Exists only while monitoring is enabled and is null otherwise; its callbacks run on
    /// thread-pool threads, which is why every notification is marshalled to the dispatcher.
    /// </summary>
    Timer pollCountersTimer;
    /// <summary>
    /// Raw overrun text from the last counters response; these three stay null until a poll
    /// succeeds.
    /// </summary>
    private string videoQueue;
    private string audioQueue;
    private string statusQueue;

    /// <summary>
    /// Holds the last reported heap size, 1.0 until a response carrying a memory element arrives.
    /// </summary>
    private double heapSize=1.0;
    private double heapUsed;

    private ICommand administerCommand;
    private ICommand logCommand;
    private ICommand telnetCommand;

    #endregion

    #region Constructor

    /// <summary>
    /// Attaches to the document and starts polling at once if the flag is set, so the caller must
    /// Dispose the instance to detach it.
    /// </summary>
    public DiagnosticMonitorViewModel(DocumentModel documentModel)
    {
      this.documentModel = documentModel;

      ((Element)this.documentModel.Document).PropertyChanged += new PropertyChangedEventHandler(Document_PropertyChanged);
      this.EnablePollTimers();
    }

    /// <summary>
    /// Re-raises document changes under this model's names: a Service change refreshes
    /// NetworkInterfaceViewModel, and an EngineState change refreshes Enabled.
    /// </summary>
    private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Service")
        OnPropertyChanged("NetworkInterfaceViewModel");
      if (e.PropertyName == "EngineState")
        this.OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
    }

    /// <summary>
    /// Runs Dispose only when it was never called explicitly, because Dispose suppresses
    /// finalization.
    /// </summary>
    ~DiagnosticMonitorViewModel()
    {
      this.Dispose();
    }

    #endregion

    #region Commands
    /// <summary>
    /// Each of the three commands is created on first access and then reused, and all of them are
    /// enabled only while the document has a Service.
    /// </summary>
    public ICommand AdministerCommand
    {
      get
      {
        return this.administerCommand ?? (this.administerCommand = new RelayCommand(param => this.Administer(), param => this.OnCanCommunicate())); 
      }
    }

    public ICommand LogCommand
    {
      get
      {
        return this.logCommand ?? (this.logCommand = new RelayCommand(param => this.DisplayCrashLog(), param => this.OnCanCommunicate()));
      }
    }

    public ICommand TelnetCommand
    {
      get
      {
        return this.telnetCommand ?? (this.telnetCommand = new RelayCommand(param => this.Telnet(), param => this.OnCanCommunicate()));
      }
    }

    public bool OnCanCommunicate()
    {
      return DocumentModel.Document.Service != null;
    }

    /// <summary>
    /// Sends a GET for /command.cgi?crashlog and returns at once; the reply is handled by
    /// OnCrashLogResponse on a thread-pool thread.
    /// </summary>
    public void DisplayCrashLog()
    {
      if (documentModel.Document != null)
      {
        string url = "http://" + documentModel.Document.Service.Address + "/command.cgi?crashlog";
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "GET";
        request.BeginGetResponse(OnCrashLogResponse, request);
      }
    }
    
    /// <summary>
    /// Reads the whole body as text, writes it to a new temporary file, then opens that file in
    /// Notepad. Any exception is caught and dropped, so a failed fetch shows nothing.
    /// </summary>
    private void OnCrashLogResponse(IAsyncResult asyncResult)
    {
      HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
      try
      {
        HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
        StreamReader stream = new StreamReader(response.GetResponseStream());

        FileStream fileStream = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.Write);
        StreamWriter writer = new StreamWriter(fileStream);
        writer.Write(stream.ReadToEnd());
        writer.Close();
        fileStream.Close();

        // The stream's Name is still the temporary path after Close, so it can be passed to
        // Notepad.
        Process.Start("notepad.exe", fileStream.Name);
      }
      catch (Exception)
      {
      }
    }
    #endregion
    
    #region Data Members
    public string VideoQueue
    {
      get
      {
        return this.videoQueue;
      }
    }

    public string AudioQueue
    {
      get
      {
        return this.audioQueue;
      }
    }

    public string StatusQueue
    {
      get
      {
        return this.statusQueue;
      }
    }

    public double HeapSize
    {
      get
      {
        return this.heapSize;
      }
    }

    public double HeapUsed
    {
      get
      {
        return this.heapUsed;
      }
    }

    #endregion

    #region Models And References

    public DocumentModel DocumentModel
    {
      get
      {
        return this.documentModel;
      }
    }

    #endregion

    #region Utility

    /// <summary>
    /// Starting a bare http URL hands it to the shell's default browser. A missing Service and any
    /// exception from the launch are both reported in an error box.
    /// </summary>
    public void Administer()
    {
      try
      {
        if (this.documentModel.Document != null && this.documentModel.Document.Service != null)
          Process.Start("http://" + this.documentModel.Document.Service.Address);

        else
          Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, "There is no Pipeline selected to Administer", Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      catch (Exception ex)
      {
        Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    /// <summary>
    /// Finds the local interface that routes to the service. It returns null when there is no
    /// Service, when the address is not IPv4, or when no interface is found.
    /// </summary>
    public NetworkInterfaceViewModel NetworkInterfaceViewModel
    {
      get
      {
        if (this.documentModel.Document.Service == null)
          return null;

        IPAddress address = IPAddress.Parse(this.documentModel.Document.Service.Address);
        byte[] bytes = address.GetAddressBytes();
        if (bytes.Length != 4)
          return null;

        UInt32 destination = (UInt32)(bytes[3] << 24) + (UInt32)(bytes[2] << 16) + (UInt32)(bytes[1] << 8) + bytes[0];
        NetworkInterface networkInterface = MainModel.FindNetworkInterfaceForForwardDest(destination);
        if (networkInterface == null)
          return null;
        return new NetworkInterfaceViewModel(networkInterface);
      }
    }

    /// <summary>
    /// Tries telnet.exe on the search path first, then under Sysnative. Each failure is traced, and
    /// a message box appears only if both launches fail.
    /// </summary>
    public void Telnet()
    {
      if (this.documentModel.Document != null)
      {
        try
        {
          Process.Start("telnet.exe", this.documentModel.Document.Service.Address + " 911");
          return;
        }
        catch (Exception e)
        {
          Trace.WriteLineIf(Namespace.TraceError, string.Format("{0}", e.Message), "DiagnosticMonitorViewModel.Telnet");
        }

        try
        {
          // Sysnative lets a 32-bit process reach the 64-bit System32 folder, where telnet.exe may
          // be installed.
          string path = Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "Sysnative\\telnet.exe");
          Process.Start(path, this.documentModel.Document.Service.Address + " 911");
          return;
        }
        catch (Exception e)
        {
          Trace.WriteLineIf(Namespace.TraceError, string.Format("{0}", e.Message), "DiagnosticMonitorViewModel.Telnet");
        }

        Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Resources.TelnetNotFoundMessage, Resources.TelnetNotFoundCaption, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    #endregion
    
    #region Poll Timers

    /// <summary>
    /// When enabled, the first tick fires after 5000 ms and then every 5000 ms; when disabled, any
    /// existing timer is disposed and cleared.
    /// </summary>
    private void EnablePollTimers()
    {
      if (this.documentModel.Document.EnableDiagnosticMonitor)
      {
        this.pollCountersTimer = new Timer(new TimerCallback(this.pollCounters), null, 5000, 5000);
      }

      else
      {
        if (this.pollCountersTimer != null)
        {
          this.pollCountersTimer.Dispose();
          this.pollCountersTimer = null;
        }
      }
    }

    /// <summary>
    /// The setter stores the flag on the document and starts or stops polling. It then raises
    /// Enabled asynchronously on the dispatcher, which is skipped when no WPF Application exists.
    /// </summary>
    public bool Enabled
    {
      get
      {
        return this.documentModel.Document.EnableDiagnosticMonitor;
      }
      set
      {
        this.documentModel.Document.EnableDiagnosticMonitor = value;
        this.EnablePollTimers();
        
        if (System.Windows.Application.Current != null)
        {
          System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
          {
            this.OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
          });
        }
      }
    }

    /// <summary>
    /// This is the timer callback and ignores its state; a tick with no Document or Service sends
    /// nothing.
    /// </summary>
    private void pollCounters(Object state)
    {
      if (this.documentModel.Document != null && this.documentModel.Document.Service != null)
      {
        string url = "http://" + this.documentModel.Document.Service.Address + "/command.cgi?counters";
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "GET";
        request.ContentType = "text/xml";
        request.BeginGetResponse(OnCountersResponse, request);
      }
    }

    /// <summary>
    /// Expects counters/overruns with videoqueue, audioqueue and statusqueue, plus an optional
    /// memory element with size and used. A missing element or unparsable number throws into the
    /// catch and skips the rest of that poll. Queue notifications are raised on every poll, heap
    /// notifications only when a value changed.
    /// </summary>
    private void OnCountersResponse(IAsyncResult asyncResult)
    {
      HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
      HttpWebResponse response = null;
      try
      {
        response = request.EndGetResponse(asyncResult) as HttpWebResponse;

        XmlTextReader reader = new XmlTextReader(response.GetResponseStream());
        // With no resolver, the reader fetches no external DTDs or entities.
        reader.XmlResolver = null;
        XDocument root = XDocument.Load(reader);
        XElement counters = root.Element("counters");

        XElement overruns = counters.Element("overruns");
        this.videoQueue = overruns.Element("videoqueue").Value;
        this.audioQueue = overruns.Element("audioqueue").Value;
        this.statusQueue = overruns.Element("statusqueue").Value;
        if (System.Windows.Application.Current != null)
        {
          System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
          {
            this.OnPropertyChanged(new PropertyChangedEventArgs("VideoQueue"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("AudioQueue"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("StatusQueue"));
          });
        }

        XElement memory = counters.Element("memory");
        if (memory != null)
        {
          double size = Double.Parse(memory.Element("size").Value);
          double used = Double.Parse(memory.Element("used").Value);
          if (size != this.heapSize || used != this.heapUsed)
          {
            this.heapSize = size;
            this.heapUsed = used;

            System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
            {
              this.OnPropertyChanged(new PropertyChangedEventArgs("HeapSize"));
              this.OnPropertyChanged(new PropertyChangedEventArgs("HeapUsed"));
            });
          }
        }

      }
      catch (Exception)
      {
      }
      finally
      {
        // Closing the response releases its connection whether or not parsing succeeded.
        if (response != null)
          response.Close();
      }
    }

    /// <summary>
    /// Always empty.
    /// </summary>
    public string Info
    {
      get
      {
        return "";
      }
    }

    #endregion

    #region IDisposable implementation

    /// <summary>
    /// Detaches the document handler and disposes the timer, then suppresses the finalizer so this
    /// runs once per path.
    /// </summary>
    public void Dispose()
    {
      ((Element)this.documentModel.Document).PropertyChanged -= new PropertyChangedEventHandler(Document_PropertyChanged);
      if (this.pollCountersTimer != null)
        this.pollCountersTimer.Dispose();
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
