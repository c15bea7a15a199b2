/*
 * Edits the OptionsModel's semicolon-separated StaticPipelineList through a validated working
 * address and add and remove commands. It also lists local IPv4 interfaces for choosing the
 * default interface id. Each command reparses the list, rebuilds it without duplicates, writes it
 * back, and raises IPAddresses. Validation never blocks saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Input;

using Microsoft.Win32;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  /// This class contains properties that the main View can data bind to.
  /// </summary>
  public class DiscoveryOptionsViewModel : OptionsViewModel
  {
    #region Data

    /// <summary>
    /// The candidate address the add and remove commands act on; null means no valid entry.
    /// </summary>
    private IPAddress workingIPAddress;
    private ICommand addIPAddressCommand;
    private ICommand removeIPAddressCommand;

    /// <summary>
    /// A snapshot taken once in the constructor and not refreshed later.
    /// </summary>
    List<NetworkInterfaceViewModel> networkInterfaces;

    #endregion

    #region Constructor

    public DiscoveryOptionsViewModel(OptionsModel optionsModel) : base (optionsModel)
    {
      // Keeps only interfaces that are up, support IPv4, and report IPv4 properties.
      this.networkInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.Supports(NetworkInterfaceComponent.IPv4) && n.GetIPProperties().GetIPv4Properties() != null).Select(n => new NetworkInterfaceViewModel(n)).ToList();
    }
    #endregion

    #region Models And References

    /// <summary>
    /// Empty pieces, such as those from an empty list or a trailing ';', are dropped.
    /// IPAddress.Parse throws on any malformed entry.
    /// </summary>
    public List<IPAddress> IPAddresses
    {
      get
      {
        var ipAddressStrings = this.OptionsModel.StaticPipelineList.Split(';');
        var ipAddresses = ipAddressStrings.Where(s => s.Length > 0).Select(s => IPAddress.Parse(s)).ToList();

        return ipAddresses;
      }
    }

    public string WorkingIPAddress
    {
      get
      {
        if (this.workingIPAddress == null)
          return null;
        return this.workingIPAddress.ToString();
      }
      set
      {
        IPAddress ipAddress = null;
        if (value != null)
        {
          if (!IPAddress.TryParse(value, out ipAddress))
            ipAddress = null;
          if (value.Split('.').Length != 4)
            ipAddress = null;
        }
        if (this.workingIPAddress != ipAddress)
        {
          this.workingIPAddress = ipAddress;
          this.OnPropertyChanged("WorkingIPAddress");
          // Makes WPF re-query CanExecute, so the add and remove buttons follow the new value.
          CommandManager.InvalidateRequerySuggested();
        }
      }
    }

    public ICommand AddIPAddressCommand
    {
      get
      {
        return this.addIPAddressCommand ?? (this.addIPAddressCommand = new RelayCommand(param => this.OnAddIPAddress(), param => this.OnCanAddIPAddress()));
      }
    }

    public ICommand RemoveIPAddressCommand
    {
      get
      {
        return this.removeIPAddressCommand ?? (this.removeIPAddressCommand = new RelayCommand(param => this.OnRemoveIPAddress(), param => this.OnCanRemoveIPAddress()));
      }
    }

    /// <summary>
    /// Determines whether an IP Address can be added.
    /// </summary>
    /// <returns>True if an IP Address can be added.</returns>
    private bool OnCanAddIPAddress()
    {
      var ipAddressStrings = this.OptionsModel.StaticPipelineList.Split(';');
      var ipAddresses = ipAddressStrings.Where(s => s.Length > 0 && !s.Equals(this.workingIPAddress)).Select(s => IPAddress.Parse(s)).ToList();
      return this.workingIPAddress != null && !ipAddresses.Contains(this.workingIPAddress);
    }

    /// <summary>
    /// Adds an IP Address to the StaticPipelineList.
    /// </summary>
    private void OnAddIPAddress()
    {
      if (this.OnCanAddIPAddress())
      {
        var ipAddressStrings = this.OptionsModel.StaticPipelineList.Split(';');
        var ipAddresses = ipAddressStrings.Where(s => s.Length > 0 && !s.Equals(this.workingIPAddress)).Select(s => IPAddress.Parse(s)).ToList();
        ipAddresses.Add(this.workingIPAddress);

        string staticPipelineList = "";
        foreach (var ipAddress in ipAddresses.Distinct())
        {
          if (staticPipelineList != "")
            staticPipelineList += ";";
          staticPipelineList += ipAddress.ToString();
        }

        this.OptionsModel.StaticPipelineList = staticPipelineList;

        this.OnPropertyChanged("IPAddresses");
        // Clearing the working address after adding disables Add until a new address is typed.
        this.WorkingIPAddress = null;
      }
    }
    
    public IList<NetworkInterfaceViewModel>  Interfaces
    {
      get
      {
        return this.networkInterfaces;
      }
    }

    public NetworkInterfaceViewModel LinkLocalInterface
    {
      get
      {
        if (MainModel.LinkLocalNetworkInterface == null)
          return null;

        // Returns null when MainModel has no link-local interface. Otherwise it returns the
        // snapshot interface whose Id equals DefaultInterfaceId, or null if none matches.
        return this.networkInterfaces.Where(n => n.NetworkInterface.Id == this.OptionsModel.DefaultInterfaceId).FirstOrDefault();
      }
      set
      {
        this.OptionsModel.DefaultInterfaceId = value.NetworkInterface.Id;
      }
    }

    /// <summary>
    /// Determines whether an IP Address can be removed.
    /// </summary>
    /// <returns>True if an IP Address can be removed.</returns>
    private bool OnCanRemoveIPAddress()
    {
      if (this.workingIPAddress == null)
        return false;
      var ipAddressStrings = this.OptionsModel.StaticPipelineList.Split(';');
      return ipAddressStrings.Contains(this.workingIPAddress.ToString());
    }

    /// <summary>
    /// Removes an IP Address from the StaticPipelineList.
    /// </summary>
    private void OnRemoveIPAddress()
    {
      if (this.OnCanRemoveIPAddress())
      {
        var ipAddressStrings = this.OptionsModel.StaticPipelineList.Split(';');
        // Rebuilds the list without the working address; the working address itself is left set.
        var ipAddresses = ipAddressStrings.Where(s => s.Length > 0 && !s.Equals(this.workingIPAddress.ToString())).Select(s => IPAddress.Parse(s));

        string staticPipelineList = "";
        foreach (var ipAddress in ipAddresses.Distinct())
        {
          if (staticPipelineList != "")
            staticPipelineList += ";";
          staticPipelineList += ipAddress.ToString();
        }

        this.OptionsModel.StaticPipelineList = staticPipelineList;

        this.OnPropertyChanged("IPAddresses");
      }
    }

    #endregion

    #region Validation

    /// <summary>
    /// Always true, and Error and the indexer return empty strings, so these options never report
    /// validation errors.
    /// </summary>
    public override bool CanSave
    {
      get
      {
        return true;
      }
    }

    public override string Error
    {
      get
      {
        return string.Empty;
      }
    }
 
    public override string this[string columnName]
    {
      get
      {
        return string.Empty;
      }
    }

    #endregion

  }
}
