/*
 * Runs a WPF application as a single instance, using a named-pipe WCF endpoint and a named mutex.
 * Main first tries to hand its arguments to a running instance. If no instance answers and the
 * mutex is new, it hosts this App as the pipe service and runs it, so a later launch's first
 * argument reaches Signal and is opened here on the UI thread. Startup publishes an encoded
 * callback pointer in an environment variable and keeps the system and display awake. It also
 * redirects CodeBook loading to a build matching the process bitness and wires the window to its
 * view model. After the window loads, it may offer to change a registry value. On exit the idle
 * timers are restored and settings are saved.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using System.ServiceModel;
using System.Threading;
using System.Linq;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Interop;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public partial class App : IPriorInstance 
    {
        private MainModel model;
        private MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// Static so it stays held for all of Main. A process that gets past the pipe check while
        /// another instance is starting finds the mutex not new and quits. It is closed only after
        /// the app's Run returns.
        /// </summary>
        private static Mutex processMutex;
        private bool isRunning64Bit;
        /// <summary>
        /// Kept in a field so the delegate stays reachable while native code holds the pointer made
        /// from it by GetFunctionPointerForDelegate.
        /// </summary>
        private AuthenticateDelegate authenticateDelegate;

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // True means a running instance accepted the arguments over the pipe, so this process
            // ends without showing anything.
            if (InstanceMutex.QueryPriorInstance(args, "net.pipe://localhost/PipelineControl/SingleInstance") == false)
            {
                bool mutexIsNew;

                try
                {
                    // The mutex is requested as initially owned. Any exception while creating it
                    // is treated like an existing mutex, so the process exits.
                    processMutex = new Mutex(true,
                        "PipelineControl_9D56EC71-0DB8-408b-A56E-C762A11C3A35",
                        out mutexIsNew);
                }
                catch (Exception)
                {
                    mutexIsNew = false;
                }

                if (mutexIsNew == false)
                {
                    return;
                }

                // Blocks until the application's message loop ends, because the host calls
                // IPriorInstance.Run, which forwards to Application.Run.
                InstanceMutex.RunAppAsServiceHost(new App(), "net.pipe://localhost/PipelineControl/SingleInstance");

                if (processMutex != null)
                {
                    processMutex.Close();
                }
            }
        }

        public App() : base()
        {
            InitializeComponent();

            // A pointer size of 8 bytes means a 64-bit process, 4 means 32-bit.
            isRunning64Bit = Marshal.SizeOf(IntPtr.Zero) == 8;

            DispatcherUnhandledException += OnDispatcherUnhandledException;

            try
            {
                // If the model cannot be built, the inner exception's message and stack are
                // traced. The exception is then rethrown, so construction of App and Main both
                // fail.
                model = new MainModel();
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    Trace.WriteLineIf(PipelineControl.TraceError, ex.InnerException.Message);
                    Trace.WriteLineIf(PipelineControl.TraceError, ex.InnerException.StackTrace);
                }

                throw ex;
            }
        }

		public bool IsRunning64Bit
		{
		    get { return isRunning64Bit; }
		}


		/// <summary>
		/// Reached over the pipe from a later launch. Only the first parameter is used, and a null
		/// or empty array does nothing. BeginInvoke queues the open on the application's dispatcher
		/// so it runs on the UI thread whichever thread delivers the call.
		/// </summary>
		public void Signal(string[] parameters)
		{
			if (parameters != null && parameters.Length > 0)
			{
				this.Dispatcher.BeginInvoke(new ThreadStart(() =>
				{
					OpenDocument(parameters[0]);
				}));
			}
		}

        protected override void OnStartup(StartupEventArgs sa)
        {
            base.OnStartup(sa);

            RegisterAuthenticateFunction();

            DisableDisplayAndSystemIdleTimers();

            // Resolve CodeBook to the build that matches the bitness of the process.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                // AssemblyResolve fires only after normal probing fails. For CodeBook it loads
                // CodeBook64.DLL or CodeBook32.DLL from the base directory. For any other name,
                // returning null lets the load fail as usual.
                var name = new AssemblyName(e.Name);

                if (name.Name == "CodeBook")
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory;

                    if (Marshal.SizeOf(IntPtr.Zero) == 8)
                    {
                        return Assembly.LoadFrom(Path.Combine(path, "CodeBook64.DLL"));
                    }
                    else
                    {
                        return Assembly.LoadFrom(Path.Combine(path, "CodeBook32.DLL"));
                    }
                }
                else
                {
                    return null;
                }
            };

            // Create the MainWindow
            MainWindow mainWindow = new MainWindow();
            this.MainWindow = mainWindow;

            // Create the main view model.
            mainWindowViewModel = new MainWindowViewModel(model);

            // Declared null first so the lambda can refer to itself and unsubscribe, making the
            // close a one-time reaction to RequestClose.
            EventHandler closeHandler = null;
            closeHandler = (a, b) =>
            {
                mainWindowViewModel.RequestClose -= closeHandler;
                mainWindow.Close();
            };

            mainWindowViewModel.RequestClose += closeHandler;

            // Create the bindings between UI and data model.
            mainWindow.DataContext = mainWindowViewModel;

            // There is an arg
            if (sa.Args.Length > 0)
            {
                // Same self-removing pattern: the first command-line argument is opened once,
                // after the window has loaded, so the open command runs against a live window.
                RoutedEventHandler loadedHandler = null;
                loadedHandler = (a, b) =>
                {
                    mainWindow.Loaded -= loadedHandler;
                    OpenDocument(sa.Args[0]);
                };
                mainWindow.Loaded += loadedHandler;
            }

            // Registered after the document handler, so on the first Loaded the registry check
            // follows any document open.
            mainWindow.Loaded += MainWindow_Loaded;

            // Show the UI.
            mainWindow.Show();
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e) 
        {
            Trace.WriteLineIf(PipelineControl.TraceVerbose, "System shutdown detected, attempting to stop it.");

            // Cancels every session-ending request, whether logoff or shutdown; the trace is the
            // only other effect.
            e.Cancel = true;    
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Passing only Continuous clears the system, display and away-mode requirements set at
            // startup.
            EnableDisplayAndSystemIdleTimers();

            Settings.Default.Save();
            base.OnExit(e);
        }

		internal MainWindowViewModel MainWindowViewModel
        {
            get { return mainWindowViewModel; }
        }

		internal void OpenDocument(string documentPath)
		{
			#region Tracing

			Trace.WriteLineIf(PipelineControl.TraceInfo, string.Format("Opening document that was double-clicked: {0}", documentPath));

			#endregion Tracing

			// Brings this instance's window forward, which matters when the path was forwarded
			// from another launch.
			this.MainWindow.Activate();
			mainWindowViewModel.OpenDocumentCommand.Execute(documentPath);
		}

        /// <summary>
        /// Callback to handle exceptions when they are thrown.  This will be invoked if,
        /// for any reason, an unhandled exception is thrown on the main application thread.
        /// This is usually caused by bugs in our code, or rogue API behavior. Another
        /// place where this can be invoked is if an unhandled exception is thrown on the
        /// UI thread.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only traces the message. Handled is left false, so WPF's default handling of the
            // exception still follows.
            Trace.WriteLineIf(PipelineControl.TraceError, e.Exception.Message);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the registry check runs once per application run.
            this.MainWindow.Loaded -= MainWindow_Loaded;

            if (Environment.OSVersion.Version.Major >= 6)
            {
                int value = 0;

                UIntPtr subkeyHandle;
                // Opens the key in the 64-bit registry view even from a 32-bit process, with query
                // and set rights. A result of 0 is success; on any other result nothing further
                // happens.
                int subkeyResult = Advapi32.RegOpenKeyEx(Advapi32.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Multimedia\SystemProfile",
                                                         0, Advapi32.KEY_QUERY_VALUE | Advapi32.KEY_SET_VALUE | Advapi32.KEY_WOW64_64KEY, out subkeyHandle);

                if (subkeyResult == 0)
                {
                    RegistryValueKind registryType = RegistryValueKind.None;

                    int valueSize = sizeof(int);
                    // Passing IntPtr.Zero as the buffer fetches only the value's type. The value
                    // is read into value only when that type is DWORD. A missing or differently
                    // typed value leaves value at 0, so the prompt still appears.
                    Advapi32.RegQueryValueEx(subkeyHandle, "NetworkThrottlingIndex", 0, out registryType, IntPtr.Zero, ref valueSize);

                    if (registryType == RegistryValueKind.DWord)
                    {
                        Advapi32.RegQueryValueEx(subkeyHandle, "NetworkThrottlingIndex", 0, out registryType, ref value, ref valueSize);
                    }

                    if (value != -1)
                    {
                        var result = MessageBox.Show(this.MainWindow, Obratia.Soa.Application.Pipeline.Properties.Resources.NetworkThrottlingMessage, Obratia.Soa.Application.Pipeline.Properties.Resources.NetworkThrottlingCaption, MessageBoxButton.YesNo, MessageBoxImage.Hand);

                        if (result == MessageBoxResult.Yes)
                        {
                            registryType = RegistryValueKind.DWord;

                            // -1 = turn off network throttling
                            int convertedValue = -1;
                            // On a little-endian machine, -1 becomes the four bytes FF FF FF FF,
                            // written as a 4-byte DWORD.
                            byte[] convertedValueBytes = BitConverter.GetBytes(convertedValue);

                            Advapi32.RegSetValueEx(subkeyHandle, "NetworkThrottlingIndex", 0, registryType, convertedValueBytes, sizeof(int));
                        }
                    }
                }
            }
        }

        private void DisableDisplayAndSystemIdleTimers()
        {
    	    Trace.WriteLineIf(PipelineControl.TraceVerbose, "Disabling system idle and display idle timers...");
            // Continuous keeps these flags in force until the next call, which is the reset in
            // OnExit.
            Kernel32.SetThreadExecutionState(Obratia.Soa.Interop.ExecutionState.Continuous | Obratia.Soa.Interop.ExecutionState.AwayMode | Obratia.Soa.Interop.ExecutionState.SystemRequired | Obratia.Soa.Interop.ExecutionState.DisplayRequired);
        }

        private void EnableDisplayAndSystemIdleTimers()
        {
            Trace.WriteLineIf(PipelineControl.TraceVerbose, "Re-enabling system idle and display idle timers...");
            Kernel32.SetThreadExecutionState(Obratia.Soa.Interop.ExecutionState.Continuous);
        }

        #region Authentication Support

        /// <summary>
        /// Entry point reached through the pointer published in TSCBKEY. The caller passes a string
        /// pointer encoded with the same scheme as ScramblePointer. The decoded address is wrapped
        /// as ActualDelegate and called with aArguments, and its return value is passed back.
        /// </summary>
        public int Authenticate(IntPtr scrambledFunctionPointer, IntPtr aArguments)
        {
            bool userLaunched = true; // We don't prevent the user from launching the app.

            if (userLaunched)
            {
                IntPtr unscrambledFunctionPointer = DescramblePointer(scrambledFunctionPointer);

                ActualDelegate actualFunction = Marshal.GetDelegateForFunctionPointer(unscrambledFunctionPointer, typeof(ActualDelegate)) as ActualDelegate;
                return actualFunction(aArguments);
            }

            return -1;
        }

        /// <summary>
        /// Reverses ScramblePointer. It reads an ANSI string of two characters per pointer byte, 16
        /// on 64-bit. Each character minus 64, masked to 4 bits, gives a nibble, high nibble first.
        /// Byte i lands at bits 8i, and the result is XORed with the process id. A shorter string
        /// throws IndexOutOfRangeException.
        /// </summary>
        private IntPtr DescramblePointer(IntPtr scrambledPointer)
        {
            char[] chars = Marshal.PtrToStringAnsi(scrambledPointer).ToCharArray();

            int pointerSize = Marshal.SizeOf(typeof(IntPtr));
            ulong uAddress = 0; 

            for (int i = 0; i < pointerSize; ++i) 
            {
               uAddress += ((ulong)(chars[2 * i] - 64) & 0xf) << (8 * i + 4);
               uAddress += ((ulong)(chars[(2 * i) + 1] - 64) & 0xf) << (8 * i + 0);
            }

            uAddress ^= (ulong)(System.Diagnostics.Process.GetCurrentProcess().Id);

            return new IntPtr((long)uAddress);
        }

        /// <summary>
        /// Example, 32-bit, pointer 0x00401000, process id 0x1234. The XOR gives 0x00400234. Bytes
        /// low first are 34, 02, 40 and 00, and each nibble plus 64 gives "CD@BD@@@".
        /// </summary>
        private string ScramblePointer(IntPtr pFunction) 
        {  
            string scrambledString = "";
            int pointerSize = Marshal.SizeOf(typeof(IntPtr));

            ulong uAddr = (ulong)pFunction.ToInt64();

            uAddr ^= (ulong)(System.Diagnostics.Process.GetCurrentProcess().Id); 

            for (int i = 0; i < pointerSize; ++i) 
            {
               byte b = (byte)(uAddr & 0xff);
            
               uAddr >>= 8;

               scrambledString += (char)(64 + (b >> 4));
               scrambledString += (char)(64 + (b & 0xf));
            }

            return scrambledString;
        }

        /// <summary>
        /// Sets TSCBKEY for this process and any child it starts afterwards. Because the value is
        /// XORed with the process id, it decodes only where that id is known.
        /// </summary>
        private void RegisterAuthenticateFunction()
        {
            authenticateDelegate = new AuthenticateDelegate(Authenticate);
            var ptr = Marshal.GetFunctionPointerForDelegate(authenticateDelegate);
            Environment.SetEnvironmentVariable("TSCBKEY", ScramblePointer(ptr));
        }

        /// <summary>
        /// These signatures are what marshaled pointers are built from and called through, so they
        /// must match the native side's argument and return types.
        /// </summary>
        private delegate int AuthenticateDelegate(IntPtr scrambledFunctionPointer, IntPtr aArguments);
        private delegate int ActualDelegate(IntPtr aArguments);

        #endregion Authentication Support

        /// <summary>
        /// Used by InstanceMutex.RunAppAsServiceHost; blocks until the application shuts down and
        /// returns its exit code.
        /// </summary>
        int IPriorInstance.Run()
        {
             return Run();
        }
    }
}
