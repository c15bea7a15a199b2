using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Interop;

namespace Obratia.Soa.Application.Pipeline.Model
{
	/// <summary>
	/// Holds the program-wide models: options, the pipeline browser, the open documents, the
	/// licence, the plug-ins, the transmission receiver and the update checker. App creates it
	/// once on the UI thread; most of it is reached statically.
	/// </summary>
	public class MainModel
	{
		public MainModel()
		{
			// The options come first: the pipeline browser reads them when it is created.
			optionsModel = new OptionsModel();
			pipelineServiceBrowser = new PipelineServiceBrowser();
			transmissionReceiverModel = new TransmissionReceiverModel();
			updateChecker = new UpdateChecker();

			LoadLicense();
			ComposePlugins();
		}

		#region Program-wide models

		public static OptionsModel OptionsModel
		{
			get { return optionsModel; }
		}

		public static PipelineServiceBrowser PipelineServiceBrowser
		{
			get { return pipelineServiceBrowser; }
		}

		public static TransmissionReceiverModel TransmissionReceiverModel
		{
			get { return transmissionReceiverModel; }
		}

		/// <summary>
		/// The plug-ins found in the program and in the *AddIn.dll assemblies beside it.
		/// </summary>
		public static ReadOnlyCollection<IPipelineControlPlugin> Plugins
		{
			get { return plugins; }
		}

		/// <summary>
		/// Calls the plug-ins one event at a time, in the order the engines raised them.
		/// </summary>
		internal static FifoWorkerThread PluginWorker
		{
			get { return pluginWorker; }
		}

		public ObservableCollection<DocumentModel> Documents
		{
			get { return documents; }
		}

		public UpdateChecker UpdateChecker
		{
			get { return updateChecker; }
		}

		/// <summary>
		/// The paths of the label files in the labels folder.
		/// </summary>
		public IEnumerable<string> labelFiles
		{
			get
			{
				string folder = Settings.Default.LabelsDirectory;
				if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				{
					return Enumerable.Empty<string>();
				}
				return Directory.GetFiles(folder, "*.label");
			}
		}

		private void ComposePlugins()
		{
			var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(MainModel).Assembly),
				new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*AddIn.dll"));
			var container = new CompositionContainer(catalog);

			// Each plug-in is created on its own, so one that fails to start leaves the others.
			var found = new List<IPipelineControlPlugin>();
			foreach (Lazy<IPipelineControlPlugin> export in container.GetExports<IPipelineControlPlugin>())
			{
				try
				{
					found.Add(export.Value);
				}
				catch (Exception ex)
				{
					Trace.WriteLineIf(PipelineControl.TraceError, "A plug-in could not be loaded: " + ex.Message);
				}
			}
			plugins = found.AsReadOnly();
		}

		#endregion

		#region Licence

		/// <summary>
		/// Where an accepted licence is kept; it is checked again at every start.
		/// </summary>
		private static string LicensePath
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"Obratia", "Pipeline Control", "License.xml");
			}
		}

		public static bool IsLicensed
		{
			get { return pipelineLicense != null; }
		}

		/// <summary>
		/// The accepted licence, or null while unlicensed.
		/// </summary>
		public static License.Document PipelineLicense
		{
			get { return pipelineLicense; }
		}

		/// <summary>
		/// Checks the licence file and, when it passes, keeps it and takes it as this machine's
		/// licence. A licence that fails the check throws, with the reason as message.
		/// </summary>
		public static void ActivateLicense(string licensePath)
		{
			License.Document license = License.Document.Deserialize(File.ReadAllText(licensePath));
			new License.Activator().SimpleLicenseCheck(license);

			Directory.CreateDirectory(Path.GetDirectoryName(LicensePath));
			File.Copy(licensePath, LicensePath, true);
			pipelineLicense = license;
		}

		private static void LoadLicense()
		{
			pipelineLicense = null;
			if (!File.Exists(LicensePath))
			{
				return;
			}

			try
			{
				License.Document license = License.Document.Deserialize(File.ReadAllText(LicensePath));
				new License.Activator().SimpleLicenseCheck(license);
				pipelineLicense = license;
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(PipelineControl.TraceWarning, "The stored license is not valid: " + ex.Message);
			}
		}

		#endregion

		#region Routes

		private static readonly uint LinkLocalNetwork = IPAddressToUInt32(IPAddress.Parse("169.254.0.0"));
		private static readonly uint LinkLocalMask = IPAddressToUInt32(IPAddress.Parse("255.255.0.0"));

		/// <summary>
		/// The adapter that the link-local (169.254/16) route goes through, or null.
		/// </summary>
		public static NetworkInterface LinkLocalNetworkInterface
		{
			get { return FindNetworkInterfaceForForwardDest(LinkLocalNetwork); }
		}

		/// <summary>
		/// Sends link-local traffic (where the pipelines without a DHCP server are) through the
		/// adapter chosen in the options; routes of that network through other adapters are
		/// removed.
		/// </summary>
		public static void UpdateLinkLocalRoute()
		{
			NetworkInterface chosen = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Id == optionsModel.DefaultInterfaceId);
			if (chosen == null)
			{
				return;
			}

			int chosenIndex = GetInterfaceIndex(chosen);
			bool present = false;
			foreach (Iphlpapi.MIB_IPFORWARDROW row in GetForwardTable())
			{
				if (row.dwForwardDest == LinkLocalNetwork && row.dwForwardMask == LinkLocalMask)
				{
					if (row.dwForwardIfIndex == chosenIndex)
					{
						present = true;
					}
					else
					{
						Iphlpapi.MIB_IPFORWARDROW other = row;
						Iphlpapi.DeleteIpForwardEntry(ref other);
					}
				}
			}

			if (!present)
			{
				AddRoute(LinkLocalNetwork, LinkLocalMask, chosenIndex);
			}
		}

		/// <summary>
		/// The adapter of the most specific route (the default route aside) to an IPv4 address
		/// given in network byte order, or null.
		/// </summary>
		public static NetworkInterface FindNetworkInterfaceForForwardDest(uint destination)
		{
			var route = GetForwardTable()
				.Where(r => r.dwForwardMask != 0 && (destination & r.dwForwardMask) == r.dwForwardDest)
				.OrderByDescending(r => (uint)IPAddress.NetworkToHostOrder((int)r.dwForwardMask))
				.Select(r => (int?)r.dwForwardIfIndex)
				.FirstOrDefault();

			return route == null ? null :
				NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => GetInterfaceIndex(n) == route.Value);
		}

		/// <summary>
		/// Adds a direct route to destination/mask through the adapter with that index; a failure
		/// throws with the system's reason.
		/// </summary>
		public static void AddRoute(uint destination, uint mask, int interfaceIndex)
		{
			NetworkInterface networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => GetInterfaceIndex(n) == interfaceIndex);
			IPAddress nextHop = networkInterface == null ? IPAddress.Any :
				networkInterface.GetIPProperties().UnicastAddresses.Select(a => a.Address)
					.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? IPAddress.Any;

			var row = new Iphlpapi.MIB_IPFORWARDROW
			{
				dwForwardDest = destination & mask,
				dwForwardMask = mask,
				dwForwardNextHop = IPAddressToUInt32(nextHop),
				dwForwardIfIndex = interfaceIndex,
				dwForwardType = 3,		// direct
				dwForwardProto = 3,		// set by hand
				dwForwardMetric1 = 1,
				dwForwardMetric2 = -1,
				dwForwardMetric3 = -1,
				dwForwardMetric4 = -1,
				dwForwardMetric5 = -1
			};

			int error = Iphlpapi.CreateIpForwardEntry(ref row);
			if (error != 0)
			{
				throw new Win32Exception(error);
			}
		}

		/// <summary>
		/// The address as the route table holds it (network byte order).
		/// </summary>
		public static uint IPAddressToUInt32(IPAddress address)
		{
			return BitConverter.ToUInt32(address.GetAddressBytes(), 0);
		}

		private static int GetInterfaceIndex(NetworkInterface networkInterface)
		{
			IPv4InterfaceProperties properties = networkInterface.Supports(NetworkInterfaceComponent.IPv4) ?
				networkInterface.GetIPProperties().GetIPv4Properties() : null;
			return properties == null ? -1 : properties.Index;
		}

		private static IEnumerable<Iphlpapi.MIB_IPFORWARDROW> GetForwardTable()
		{
			int size;
			Iphlpapi.GetIpForwardTable(null, out size, true);
			byte[] table = new byte[size];
			if (Iphlpapi.GetIpForwardTable(table, out size, true) != 0)
			{
				return Enumerable.Empty<Iphlpapi.MIB_IPFORWARDROW>();
			}

			// The table is a row count followed by the rows.
			int count = BitConverter.ToInt32(table, 0);
			int rowSize = Marshal.SizeOf(typeof(Iphlpapi.MIB_IPFORWARDROW));
			var rows = new Iphlpapi.MIB_IPFORWARDROW[count];
			GCHandle handle = GCHandle.Alloc(table, GCHandleType.Pinned);
			try
			{
				for (int index = 0; index < count; index++)
				{
					rows[index] = (Iphlpapi.MIB_IPFORWARDROW)Marshal.PtrToStructure(
						Marshal.UnsafeAddrOfPinnedArrayElement(table, sizeof(int) + index * rowSize), typeof(Iphlpapi.MIB_IPFORWARDROW));
				}
			}
			finally
			{
				handle.Free();
			}
			return rows;
		}

		#endregion

		#region Fields
		private static OptionsModel optionsModel;
		private static PipelineServiceBrowser pipelineServiceBrowser;
		private static TransmissionReceiverModel transmissionReceiverModel;
		private static License.Document pipelineLicense;
		private static ReadOnlyCollection<IPipelineControlPlugin> plugins;
		private static readonly FifoWorkerThread pluginWorker = new FifoWorkerThread();

		private readonly ObservableCollection<DocumentModel> documents = new ObservableCollection<DocumentModel>();
		private readonly UpdateChecker updateChecker;
		#endregion
	}
}
