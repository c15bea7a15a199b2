/*
 * Builds a plain-text system report from WMI, made of one block per Win32_Processor instance
 * followed by the caption and architecture of a Win32_OperatingSystem instance. The constructor
 * creates both nested view models, and each queries WMI once during its own construction.
 * SystemProfile composes the report on every read from their text properties, separated by a blank
 * line, and GetOutputFiles writes it as "System Profile.txt". Processor query failures are traced
 * and skipped, while the operating system query has no handler, so its exceptions leave the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class SystemProfileViewModel : MainSupportInfoProfileViewModel
    {
        private readonly HardwareProfileViewModel hardwareViewModel;

        private readonly OsProfileViewModel osViewModel;

        public SystemProfileViewModel()
        {
            this.hardwareViewModel = new HardwareProfileViewModel();
            osViewModel = new OsProfileViewModel();
        }

        public string SystemProfile
        {
            get
            {
                // The report is rebuilt on every get from the stored WMI objects. Nothing is
                // cached as text.
                var sb = new StringBuilder();
                sb.AppendLine(hardwareViewModel.HardwareProfile);
                sb.AppendLine();
                sb.AppendLine(osViewModel.OsProfile);

                return sb.ToString();
            }
        }

        public override string Header
        {
            get { return "System Profile"; }
        }

        public override void GetOutputFiles(out Dictionary<string, Stream> outputFiles)
        {
            outputFiles = new Dictionary<string, Stream>();

            var output = new MemoryStream();
            var outputWriter = new StreamWriter(output);
            outputWriter.Write(SystemProfile);
            outputWriter.Flush();

            outputFiles.Add("System Profile.txt", output);
        }

        /// <summary>
        /// Produces two header lines, then one block per processor. Each block already ends in a
        /// newline, and AppendLine adds another, so blocks are separated by a blank line. With two
        /// processors, the text is the headers, block one, a blank line and block two, and Trim
        /// drops the trailing newlines.
        /// </summary>
        private class HardwareProfileViewModel : DispatchedViewModel
        {
            private IEnumerable<ProcessorProfileViewModel> processorViewModels;

            public HardwareProfileViewModel()
            {
                // GetAll never returns null. On a failed query it returns the processors collected
                // so far, possibly none.
                ProcessorProfileViewModels = ProcessorProfileViewModel.GetAll();
            }

            public string HardwareProfile
            {
                get
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("Hardware Information");
                    sb.AppendLine("Processors");

                    // ToList is needed because ForEach is defined on List, not on IEnumerable.
                    ProcessorProfileViewModels.ToList()
                        .ForEach(vm => sb.AppendLine(vm.ProcessorProfile));

                    return sb.ToString().Trim();
                }
            }

            public IEnumerable<ProcessorProfileViewModel> ProcessorProfileViewModels
            {
                get
                {
                    return processorViewModels;
                }

                private set
                {
                    if (processorViewModels != value)
                    {
                        processorViewModels = value;
                        OnPropertyChanged("ProcessorProfileViewModels");
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one Win32_Processor instance and reads each property from it when the property is
        /// read.
        /// </summary>
        private class ProcessorProfileViewModel : DispatchedViewModel
        {
            private static string wmiClassName = "Win32_Processor";

            private readonly ManagementObject wmiObject;

            /// <summary>
            /// The inner catch skips a single object whose wrapper cannot be built. The outer catch
            /// covers the query itself and still returns the partial list.
            /// </summary>
            public static IEnumerable<ProcessorProfileViewModel> GetAll()
            {
                var viewModels = new List<ProcessorProfileViewModel>();

                try
                {
                    var managementScope = new ManagementObjectSearcher(
                        @"root\CIMV2", "SELECT * FROM " + wmiClassName);
                    ManagementObjectCollection queryCollection = managementScope.Get();

                    foreach (ManagementObject mObject in queryCollection)
                    {
                        try
                        {
                            var viewModel = new ProcessorProfileViewModel(mObject);
                            viewModels.Add(viewModel);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLineIf(PipelineControl.TraceError, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLineIf(PipelineControl.TraceError, ex);
                }

                return viewModels;
            }

            private ProcessorProfileViewModel(ManagementObject processorInfo)
            {
                // A non-processor object throws ArgumentException here, and GetAll catches this
                // per object.
                if (processorInfo.ClassPath.ClassName != wmiClassName)
                {
                    throw new ArgumentException(string.Format(
                        "Expected a {0} WMI class instance but got a {1}",
                        wmiClassName,
                        processorInfo.ClassPath.ClassName));
                }

                this.wmiObject = processorInfo;
            }

            /// <summary>
            /// The (uint) and (ushort) unboxing casts used by Speed, Cores and Architecture require
            /// the WMI values to be boxed of exactly that type. Otherwise the exception surfaces
            /// from this getter.
            /// </summary>
            public string ProcessorProfile
            {
                get
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("Name: " + Name);
                    sb.AppendLine("Architecture: " + Architecture);
                    sb.AppendLine("Speed: " + Speed);
                    sb.AppendLine(string.Format("Cores: {0}", Cores));
                    sb.AppendLine("Status: " + Status);

                    return sb.ToString();
                }
            }

            public string Name
            {
                get
                {
                    // The "as" cast yields null for a missing or non-string value, which prints as
                    // "Name: " with nothing after it.
                    return wmiObject["Name"] as string;
                }
            }

            public string Speed
            {
                get
                {
                    // For example, a MaxClockSpeed of 3400 formats as "3400 MHz".
                    return string.Format("{0} MHz", (uint)wmiObject["MaxClockSpeed"]);
                }
            }

            public uint Cores
            {
                get
                {
                    return (uint)wmiObject["NumberOfCores"];
                }
            }

            public string Status
            {
                get
                {
                    return wmiObject["Status"] as string;
                }
            }

            public string Architecture
            {
                get
                {
                    var arch = string.Empty;
                    // Maps the WMI architecture code to a label, for example 9 to "x64". Any code
                    // not listed returns an empty string.
                    var code = (ushort)wmiObject["Architecture"];
                    switch (code)
                    {
                        case 0:
                            arch = "x86";
                            break;

                        case 1:
                            arch = "MIPS";
                            break;

                        case 2:
                            arch = "Alpha";
                            break;

                        case 3:
                            arch = "PowerPC";
                            break;

                        case 6:
                            arch = "Itanium";
                            break;

                        case 9:
                            arch = "x64";
                            break;

                        default:
                            break;
                    }

                    return arch;
                }
            }
        }

        /// <summary>
        /// Holds a single Win32_OperatingSystem object chosen in the constructor. Name and
        /// Architecture read Caption and OSArchitecture from it as strings.
        /// </summary>
        private class OsProfileViewModel : DispatchedViewModel
        {
            private readonly ManagementObject wmiObject;

            public OsProfileViewModel()
            {
                var managementScope = new ManagementObjectSearcher(
                    @"root\CIMV2", "SELECT * FROM Win32_OperatingSystem");
                var queryCollection = managementScope.Get();

                var numOfInstances = 0U;
                // Trace of the loop: the first object is stored and the count becomes 1. A second
                // object is stored and then the loop breaks. So the field holds the first instance
                // when there is one, the second when there are several, and stays null when there
                // are none.
                foreach (ManagementObject mObject in queryCollection)
                {
                    this.wmiObject = mObject;

                    if (numOfInstances > 0) break;

                    numOfInstances++;
                }
            }

            public string OsProfile
            {
                get
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("OS Information");
                    sb.AppendLine("Name: " + Name);
                    sb.AppendLine("Architecture: " + Architecture);

                    // Trim removes the newline left by the last AppendLine.
                    return sb.ToString().Trim();
                }
            }

            public string Name
            {
                get
                {
                    return wmiObject["Caption"] as string;
                }
            }

            public string Architecture
            {
                get
                {
                    return wmiObject["OSArchitecture"] as string;
                }
            }
        }
    }
}
