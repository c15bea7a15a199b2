/*
 * Binds a trigger-capture document to a WPF view, turning its settings into bindable properties
 * and commands. Most properties read or write fields of Model.Document and raise change notices
 * for properties that depend on them. Activate rebuilds the capture engine's trigger list from
 * those settings and then starts capture. Engine session events come back through
 * Engine_SessionEvent, which refreshes the clip list and the start/stop button state on the UI
 * dispatcher. A BackgroundWorker checks the CalDAV calendar settings off the UI thread, and the
 * calendar password is kept in the document as Base64 RC2 ciphertext.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Obratia.Soa.License;
using Obratia.Soa.Calendar;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using Application = global::System.Windows.Application;
    using Trigger = global::Obratia.Soa.Pipeline.Trigger;

    /// <summary>
    /// Dispose removes the three handlers the constructor attaches, so the engine and the clip-name
    /// view model stop holding this instance.
    /// </summary>
    public class TriggerDocumentViewModel : DocumentViewModel<TriggerDocumentModel>, IDisposable
    {
        /// <summary>
        /// Crypto is set up first so that CalendarPassword works as soon as bindings read it. The
        /// clip-name handler is attached before TokensDocument is assigned, so a notice raised by
        /// that assignment reaches OnClipNameViewModelPropertyChanged.
        /// </summary>
        public TriggerDocumentViewModel(TriggerDocumentModel model) : base(model, new TriggerClipsViewModel(model))
        {
            InitializeCrypto();
            OptionsModel optionsModel = MainModel.OptionsModel;
            clipNameViewModel.PropertyChanged += OnClipNameViewModelPropertyChanged;
            // A stored clip name with at least one token becomes the view model's document.
            // Otherwise the document takes the view model's default tokens document, so both
            // always refer to the same object.
            if (ClipName != null && ClipName.Tokens.Count > 0)
            {
                clipNameViewModel.TokensDocument = ClipName;
            }
            else
            {
                this.Model.Document.ClipName = clipNameViewModel.TokensDocument;
            }
            this.PropertyChanged += OnBaseViewModelPropertyChanged;
            this.Model.CaptureEngine.SessionEvent += Engine_SessionEvent;
            // The worker runs only the calendar connection test. It neither reports progress nor
            // allows cancellation, so IsBusy stays true until DoWork returns.
            calendarTestThread = new BackgroundWorker();
            calendarTestThread.WorkerReportsProgress = false;
            calendarTestThread.WorkerSupportsCancellation = false;
            calendarTestThread.DoWork += OnCalendarTestThreadDoWork;
            calendarTestThread.RunWorkerCompleted += OnCalendarTestThreadCompleted;
        }

        ~TriggerDocumentViewModel()
        {
        }

        /// <summary>
        /// Starts false, so the first clip-name notice leaves the document clean. Every later
        /// notice marks it dirty.
        /// </summary>
        private bool hasClipNameChanged = false;
        private GarbageCollectionTester tester = new GarbageCollectionTester("TriggerDocumentViewModel");

        private readonly FileNameTokensViewModel clipNameViewModel = new FileNameTokensViewModel();

        #region RC2 Initialize
        /// <summary>
        /// One RC2 instance serves both the getter and the setter of CalendarPassword. Its Key and
        /// IV are applied by InitializeCrypto, never at declaration.
        /// </summary>
        private readonly SymmetricAlgorithm rc2Crypto = SymmetricAlgorithm.Create("RC2");
        /// <summary>
        /// The key is seven bytes, so InitializeCrypto sets KeySize to 7 × 8 = 56 bits. The key
        /// size must be set before the key can be assigned.
        /// </summary>
        private readonly byte[] key = new byte[] { (byte)'K', (byte)'E', (byte)'Y', (byte)'K', (byte)'E', (byte)'Y', (byte)'K' };
        private readonly byte[] iv = new byte[] { (byte)'I', (byte)'V', (byte)'I', (byte)'V', (byte)'I', (byte)'V', (byte)'I', (byte)'V' };

        /// <summary>
        /// Runs in the constructor and again in Activate before the password is decrypted. This
        /// keeps the algorithm's key and IV set to these fixed arrays.
        /// </summary>
        private void InitializeCrypto()
        {
            lock (rc2Crypto)
            {
                rc2Crypto.KeySize = key.Length * 8;
                rc2Crypto.Key = key;
                rc2Crypto.IV = iv;
            }
        }
        #endregion

        #region Calendar

        /// <summary>
        /// False while the connection test runs, when the calendar feature is not licensed, or when
        /// ControlsEnabled is false. It is also the CanExecute of CalendarConnectionTestCommand.
        /// </summary>
        public bool EnableCalendarControls
        {
            get { return !IsTestingCalendar && CalendarLicensed && ControlsEnabled; }
        }

        public string ClipNameWarning
        {
            get
            {
                string warning = string.Empty;

                return warning;
            }
        }

        public Visibility ClipNameWarningVisibilty
        {
            get
            {
                if (string.IsNullOrEmpty(ClipNameWarning) == false)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Non-empty only when RS422 triggering is on and the document time base is Auto or Device.
        /// RS422WarningVisibilty turns that into Visible or Collapsed.
        /// </summary>
        public string RS422Warning
        {
            get
            {
                string warning = string.Empty;

                if (this.RS422Enabled)
                {
                    if (this.Model.Document.TimeBase == Obratia.Soa.Pipeline.TimeBase.Auto ||
                        this.Model.Document.TimeBase == Obratia.Soa.Pipeline.TimeBase.Device)
                    {
                        warning = "RS422 Trigger may not work if clock is set to Auto or RS422.";
                    }
                }

                return warning;
            }
        }

        public Visibility RS422WarningVisibilty
        {
            get
            {
                if (string.IsNullOrEmpty(RS422Warning) == false)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the worker's IsBusy, which is true from RunWorkerAsync until RunWorkerCompleted
        /// has been raised.
        /// </summary>
        private bool IsTestingCalendar
        {
            get
            {
                return calendarTestThread.IsBusy;
            }
        }


        BackgroundWorker calendarTestThread = null;
        bool isPollingCalendarServer = false;
        string testResponse = string.Empty;
        Brush responseBrush = Brushes.White;

        /// <summary>
        /// Runs on the UI thread when the test ends, and Activate also calls it directly. It raises
        /// EnableCalendarControls and asks WPF to re-query CanExecute, so the test button turns
        /// back on.
        /// </summary>
        private void OnCalendarTestThreadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            {
                OnPropertyChanged("EnableCalendarControls");
                CommandManager.InvalidateRequerySuggested();
                string result = "Your settings are OK!";
                Brush brush = Brushes.White;

                // An exception in Error wins. A string in Result is a failure message from DoWork.
                // With neither, the text is the success message in white.
                if (e.Error != null)
                {
                    result = e.Error.Message;
                    brush = Brushes.Red;
                }
                else if (e.Result != null && e.Result is string)
                {
                    result = e.Result.ToString();

                    brush = Brushes.Red;
                }
                CalendarResponse = result;
                TestResponseBrush = brush;
            }
        }

        /// <summary>
        /// Runs on the worker thread. EnableCalendarControls is raised through Dispatcher.Invoke so
        /// the controls disable while IsBusy is already true. Activate calls this method
        /// synchronously as well.
        /// </summary>
        private void OnCalendarTestThreadDoWork(object sender, DoWorkEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
            {
                OnPropertyChanged("EnableCalendarControls");
            }));

            try
            {
                // The client reads the server's supported component list. A calendar without
                // VEVENT fails the test with its own message.
                CalDavClient caldavClient = new CalDavClient(new Uri(CalendarHost), CalendarUser, CalendarPassword);
                string[] components = caldavClient.SupportedComponents;
                if (!components.Contains("VEVENT"))
                {
                    e.Result = "Calendar does not support VEVENT";
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through e.Result, not rethrown. The completion handler
                // therefore sees a string result rather than e.Error.
                e.Result = ex.Message;
            }
        }

        ICommand calendarConnectionTestCommand;
        public ICommand CalendarConnectionTestCommand
        {
            get
            {
                // The command is created once on first read. Its CanExecute follows
                // EnableCalendarControls.
                return calendarConnectionTestCommand
                      ?? (calendarConnectionTestCommand = new RelayCommand(param => OnCalendarConnectionTestCommand(),
                                                                   param => OnCanCalendarConnectionTest()));
            }
        }

        void OnCalendarConnectionTestCommand()
        {
            // A second click while the worker is still running is ignored, because RunWorkerAsync
            // would throw on a busy worker.
            if(calendarTestThread.IsBusy == false)
            {
                calendarTestThread.RunWorkerAsync();
            }
        }

        bool OnCanCalendarConnectionTest()
        {
            return EnableCalendarControls;
        }

        public bool IsPollingCalendarServer
        {
            get
            {
                return isPollingCalendarServer;
            }
            set
            {
                if (isPollingCalendarServer != value)
                {
                    isPollingCalendarServer = value;
                    OnPropertyChanged("IsPollingCalendarServer");
                }
            }
        }
        public string CalendarResponse
        {
            get { return testResponse; }
            // The setter always raises a change notice, even when the text has not changed, so a
            // repeated message still refreshes bindings.
            private set
            {
                testResponse = value;
                OnPropertyChanged("CalendarResponse");
            }
        }
        public Brush TestResponseBrush
        {
            get
            {
                return responseBrush;
            }
            set
            {
                responseBrush = value;
                OnPropertyChanged("TestResponseBrush");
            }
        }
        /// <summary>
        /// Handles polling status from the CalDAV trigger. It posts the update at Background
        /// priority, so IsPollingCalendarServer and the message are set on the UI thread.
        /// </summary>
        private void CalDavTrigger_PollingStatusEvent(object sender, PollingStatusEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                IsPollingCalendarServer = (e.Status == PollingStatus.Polling);
                this.CalendarResponse = e.Message;
            }));
        }

        #endregion

        /// <summary>
        /// Turns engine session events into UI updates. Every change to bound state is posted with
        /// Dispatcher.BeginInvoke rather than made inline.
        /// </summary>
        private void Engine_SessionEvent(object sender, EngineEventArgs e)
        {
            if (e is ClipOpenEventArgs)
            {
                // The filtered collection view is refreshed only when a filter is set, because
                // opening a clip can change which clips pass it.
                if (this.ClipsViewModel.ClipViewModelCollectionView.Filter != null)
                {
                    Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        ClipsViewModel.ClipViewModelCollectionView.Refresh();
                    }));
                }
                ClipEventArgs clipArgs = e as ClipEventArgs;
                TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
                // The button state is re-raised for any manual or break trigger that owns the
                // opened clip. This is how StartBreakClip's start reaches the ManualStartStop
                // binding.
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is ManualTrigger)
                    {
                        ManualTrigger manTrig = trigger as ManualTrigger;
                        if (manTrig.Clip == clipArgs.Clip)
                        {
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                            {
                                this.OnPropertyChanged("ManualStartStop");
                            }));
                        }
                    }

                    if (trigger is BreakTrigger)
                    {
                        BreakTrigger breakTrig = trigger as BreakTrigger;
                        if (breakTrig.Clip == clipArgs.Clip)
                        {
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                            {
                                this.OnPropertyChanged("ManualStartStop");
                            }));
                        }
                    }

                }
            }

            // The lookup and the copy run inside the posted delegate, so ClipDictionary is read on
            // the UI thread. The new Field wrappers carry the engine clip's start and end
            // timecodes.
            if (e is ClipModifiedEventArgs)
            {
                Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                {
                    ClipModifiedEventArgs modArgs = e as ClipModifiedEventArgs;
                    Guid id = modArgs.Clip.Identifier;
                    ClipBase clip = this.Model.ClipDictionary[id];
                    if (clip != null)
                    {
                        clip.Start = new Field<TimeCode>(modArgs.Clip.Start);
                        clip.End = new Field<TimeCode>(modArgs.Clip.End);
                    }
                }));
            }

            // On close or error, the trigger that owns the clip is reset before ManualStartStop is
            // re-raised. The getter then re-reads the trigger after the reset.
            if (e is ClipCloseEventArgs || e is ClipErrorEventArgs)
            {
                ClipEventArgs clipArgs = e as ClipEventArgs;
                TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is ManualTrigger)
                    {
                        ManualTrigger manTrig = trigger as ManualTrigger;
                        if (manTrig.Clip == clipArgs.Clip)
                        {
                            manTrig.Reset();
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                            {
                                this.OnPropertyChanged("ManualStartStop");
                            }));
                        }
                    }

                    if (trigger is BreakTrigger)
                    {
                        BreakTrigger breakTrig = trigger as BreakTrigger;
                        if (breakTrig.Clip == clipArgs.Clip)
                        {
                            breakTrig.Reset();
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                            {
                                this.OnPropertyChanged("ManualStartStop");
                            }));
                        }
                    }
                }

                if (this.ClipsViewModel.ClipViewModelCollectionView.Filter != null)
                {
                    Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        ClipsViewModel.ClipViewModelCollectionView.Refresh();
                    }));
                }
            }
        }

        public TriggerDocument TriggerDocument
        {
            get { return Model.Document; }
        }

        public FileNameTokensViewModel ClipNameViewModel
        {
            get { return clipNameViewModel; }
        }

        /// <summary>
        /// Reacts to this view model's own notices. Activated affects several enable flags, and
        /// deactivation clears the last calendar message.
        /// </summary>
        private void OnBaseViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Activated")
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("ControlsEnabled"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("EnableCalendarControls"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ManualStartStopEnabled"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("BreakThresholdEnabled"));
                if(this.Activated == false)
                {
                    CalendarResponse = string.Empty;
                }
            }

            if (e.PropertyName == "DisplayName") // update rs422 warning
            {
                this.OnPropertyChanged("RS422Warning");
                this.OnPropertyChanged("RS422WarningVisibilty");
            }
        }

        public bool WebServiceEnabled
        {
            get
            {
                return Model.Document.WebServiceEnabled;
            }
            set
            {
                Model.Document.WebServiceEnabled = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("ClipNameWarning"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ClipNameWarningVisibilty"));
            }
        }

        /// <summary>
        /// True only when the application is licensed and exactly one license policy is named
        /// "Pipeline Calendar". Zero or two matching policies both give false.
        /// </summary>
        public bool CalendarLicensed
        {
            get
            {
                if(MainModel.IsLicensed == false)
                {
                    return false;
                }
                var policies = MainModel.PipelineLicense.Policies;
                return policies.Count(p => p.Name == "Pipeline Calendar") == 1;
            }
        }
        /// <summary>
        /// The getter also requires the license, so an unlicensed installation reads false even if
        /// the document flag is true. The setter writes the flag as given.
        /// </summary>
        public bool CalendarEnabled
        {
            get
            {
                return this.Model.Document.CalendarEnabled && CalendarLicensed;
            }
            set
            {
                this.Model.Document.CalendarEnabled = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("ClipNameWarning"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("ClipNameWarningVisibilty"));
            }
        }

        public string CalendarHost
        {
            get
            {
                return Model.Document.CalendarHost;
            }
            set
            {
                Model.Document.CalendarHost = value;
            }
        }

        public string CalendarUser
        {
            get
            {
                return Model.Document.CalendarUser;
            }
            set
            {
                Model.Document.CalendarUser = value;
            }
        }

        /// <summary>
        /// Reverses the setter: Base64 decode, RC2 decrypt with the shared key and IV, then read
        /// the result as UTF-8 text.
        /// </summary>
        public string CalendarPassword
        {
            get
            {
                string password = string.Empty;
                try
                {
                    using (ICryptoTransform decryptor = rc2Crypto.CreateDecryptor())
                    {
                        byte[] buffer = Convert.FromBase64String(Model.Document.CalendarPassword);
                        MemoryStream ms = new MemoryStream();
                        ms.Write(buffer, 0, buffer.Length);
                        ms.Position = 0;

                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            StreamReader sr = new StreamReader(cs, Encoding.UTF8);
                            password = sr.ReadToEnd();
                        }

                        ms.Flush();
                        ms.Close();
                    }
                }
                catch(Exception)
                {
                }

                return password;
            }
            // Encrypts the value as UTF-8 with RC2 and stores it as Base64. For example, a
            // 5-character ASCII password is 5 bytes, PKCS7 padding fills it to one 8-byte block,
            // and Base64 turns that into 12 characters.
            set
            {
                try
                {
                    MemoryStream ms = new MemoryStream();
                    using (ICryptoTransform encryptor = rc2Crypto.CreateEncryptor())
                    {
                        CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                        StreamWriter sw = new StreamWriter(cs, Encoding.UTF8);

                        sw.Write(value);
                        sw.Flush();
                        // FlushFinalBlock writes the padded last block. Without it the stored
                        // ciphertext would be cut short and the getter could not decrypt it.
                        cs.FlushFinalBlock();
                    }
                    ms.Position = 0;
                    // GetBuffer returns the whole internal array, which can be longer than the
                    // data. Limiting the Base64 to ms.Length keeps unused buffer bytes out of the
                    // stored value.
                    Model.Document.CalendarPassword = Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);

                    ms.Flush();
                    ms.Close();
                }
                catch(Exception)
                {
                }
            }
        }

        public bool RS422Enabled
        {
            get
            {
                return Model.Document.RS422Enabled;
            }
            set
            {
                // Only a real change is written, and the two RS422 warning properties are
                // refreshed along with the flag.
                if(this.Model.Document.RS422Enabled != value)
                {
                    Model.Document.RS422Enabled = value;
                    OnPropertyChanged("RS422Enabled");
                    OnPropertyChanged("RS422Warning");
                    OnPropertyChanged("RS422WarningVisibilty");
                }
            }
        }
        
        /// <summary>
        /// Shares the document field with BreakEnabled. Only this setter refreshes
        /// BreakThresholdEnabled.
        /// </summary>
        public bool TimecodeBreakEnabled
        {
            get
            {
                return Model.Document.TimecodeBreakEnabled;
            }
            set
            {
                Model.Document.TimecodeBreakEnabled = value;
                OnPropertyChanged("BreakThresholdEnabled");
            }
        }

        public bool BreakThresholdEnabled
        {
            get { return TimecodeBreakEnabled && ControlsEnabled; }
        }

        /// <summary>
        /// True while any manual or break trigger owns a clip, so the button shows the running
        /// state for either kind.
        /// </summary>
        public bool ManualStartStop
        {
            get
            {
                bool retVal = false;
                TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is ManualTrigger && (trigger as ManualTrigger).Clip != null ||
                        trigger is BreakTrigger && (trigger as BreakTrigger).Clip != null)
                    {
                        retVal = true;
                        break;
                    }
                }
                return retVal;
            }
            // The assigned value is not read. Each set toggles: if a clip is running, both kinds
            // are stopped; otherwise a break clip starts when timecode break is on, and a manual
            // clip starts when it is off.
            set
            {
                if (this.ManualStartStop)
                {
                    this.StopBreakClip();
                    this.StopManualClip();
                }
                else
                {
                    if(this.BreakEnabled)
                    {
                       this.StartBreakClip();
                    }
                    else
                    {
                       this.StartManualClip();
                    }
                }
            }
        }

        /// <summary>
        /// Also false when the clip name flattens to an empty string, because a manual start needs
        /// a name.
        /// </summary>
        public bool ManualStartStopEnabled // Used for triggering the start/stop button
        {
            get
            {
                return this.Activated && this.ManualEnabled && this.ClipName.FlattenTokens() != "";
            }
        }

        /// <summary>
        /// Reads and writes the same field as TimecodeBreakEnabled, but raises no change notices.
        /// </summary>
        public bool BreakEnabled
        {
            get
            {
                return Model.Document.TimecodeBreakEnabled;
            }
            set
            {
                Model.Document.TimecodeBreakEnabled = value;
            }
        }

        public bool ManualEnabled
        {
            get
            {
                return Model.Document.ManualEnabled;
            }
            set
            {
                Model.Document.ManualEnabled = value;
            }
        }

        public string WebServicePort
        {
            get
            {
                return Model.Document.WebServicePort.ToString();
            }
            // UInt16.Parse throws on bad input before the document is touched. "" raises
            // FormatException and "70000" raises OverflowException.
            set
            {
                Model.Document.WebServicePort = UInt16.Parse(value);
            }
        }

        /// <summary>
        /// Starts every manual trigger when the engine is Active. Each gets the serialized clip
        /// name, the duration in frames and the segment count, and the result is true if at least
        /// one trigger started.
        /// </summary>
        public bool StartManualClip()
        {
            TimeCode tc = ManualDuration;
            // A zero duration means no limit was set, so nine hours is used instead. At 25 fps
            // that is 9 × 3600 × 25 = 810000 frames.
            if (tc.TotalFrames == 0)
            {
                TimeCodeTime duration = new TimeCodeTime();
                duration.Hours = 9;
                tc.FromTime(duration);
            }

            TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
            bool retVal = false;
            if (engine.State == EngineState.Active)
            {
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is ManualTrigger)
                    {
                        (trigger as ManualTrigger).Start(this.Model.Document.ClipName.Serialize(), tc.TotalFrames, (int)this.Model.Document.TriggerPrivate.Segments);
                        retVal = true;
                    }
                }
            }
            
            // Raised even when nothing started, so the button re-reads the engine state either
            // way.
            OnPropertyChanged("ManualStartStop");
        
            return retVal;
        }

        /// <summary>
        /// Returns false, with no notice, when the engine is not Active. Otherwise it stops every
        /// manual trigger and returns true.
        /// </summary>
        public bool StopManualClip()
        {
            TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
            if (engine.State == EngineState.Active)
            {
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is ManualTrigger)
                    {
                        (trigger as ManualTrigger).Stop();
                    }
                }
                OnPropertyChanged("ManualStartStop");
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like StartManualClip, but each break trigger first gets the document's discontinuity
        /// threshold. It raises no ManualStartStop here, so the button updates through the
        /// clip-open event.
        /// </summary>
        public bool StartBreakClip()
        {
            TimeCode tc = BreakMaxDuration;
            if (tc.TotalFrames == 0)
            {
                TimeCodeTime duration = new TimeCodeTime();
                duration.Hours = 9;
                tc.FromTime(duration);
            }

            TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
            bool retVal = false;
            if (engine.State == EngineState.Active)
            {
                foreach (Trigger trigger in engine.Triggers)
                {
                    BreakTrigger breakTrig = trigger as BreakTrigger;
                    if (breakTrig != null)
                    {
                        breakTrig.FrameDiscontinuityThreshold = this.Model.Document.TimecodeBreakThreshold;
                        breakTrig.Start(ClipName.Serialize(), tc.TotalFrames);
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A ManualStartStop notice is raised for each break trigger stopped. The return value
        /// reports only whether the engine was Active.
        /// </summary>
        public bool StopBreakClip()
        {
            TriggerEngine engine = this.Model.CaptureEngine as TriggerEngine;
            if (engine.State == EngineState.Active)
            {
                foreach (Trigger trigger in engine.Triggers)
                {
                    if (trigger is BreakTrigger)
                    {
                        (trigger as BreakTrigger).Stop();
                        this.OnPropertyChanged("ManualStartStop");
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Rebuilds the engine's triggers from the document in a fixed order: manual, calendar, web
        /// service, timecode break, RS422. It then clears old clips and starts capture. Failures
        /// are reported through FireErrorOccurred and do not stop the method.
        /// </summary>
        public override void Activate()
        {
            if (!CanActivate)
            {
                return;
            }

            // Records whether a preview was running when activation began.
            wasPreviewingWhenActivated = (this.Model.EngineOperation == EngineOperation.Preview &&
                               !(this.Model.EngineState == EngineState.Idle));

            TriggerEngine captureEngine = this.Model.CaptureEngine as TriggerEngine;
            TriggerDocument triggerDocument = this.Model.Document;

            // Clearing first means repeated activations never leave duplicate triggers from an
            // earlier run.
            captureEngine.Triggers.Clear();

            if (triggerDocument.ManualEnabled == true)
            {
                captureEngine.Triggers.Add(new ManualTrigger(captureEngine));
            }

            // The calendar settings are tested synchronously before the trigger is built. A failed
            // test adds no calendar trigger, and the triggers added after it are still set up.
            if (triggerDocument.CalendarEnabled == true && CalendarLicensed == true)
            {
                try
                {
                    // test if calendar is working first
                    DoWorkEventArgs eventArgs = new DoWorkEventArgs(this);
                    eventArgs.Result = null;
                    // Resets the key and IV before the CalendarPassword getter decrypts the
                    // password for the test and for the trigger.
                    InitializeCrypto();
                    OnCalendarTestThreadDoWork(this, eventArgs);
                    if(eventArgs.Result != null)
                    {
                        // Passes the message as an Error, so the completion handler shows it in
                        // red. The throw that follows sends control to the catch, which reports
                        // it.
                        OnCalendarTestThreadCompleted(this, new RunWorkerCompletedEventArgs(eventArgs.Result, new Exception(eventArgs.Result as string), false));
                        throw new Exception("Calendar trigger not configured correctly.  Calendar scheduling will be disabled");
                    }
                    CalDAVTrigger caldavTrigger = new CalDAVTrigger(captureEngine, CalendarHost, CalendarUser, CalendarPassword);
                    caldavTrigger.PollingStatusEvent += new EventHandler<PollingStatusEventArgs>(CalDavTrigger_PollingStatusEvent);
                    // The web-service and RS422 triggers use the same delegate, so every trigger
                    // that asks for a name receives the serialized clip name.
                    caldavTrigger.RequestNameDelegate = new Trigger.RequestName(OnRequestName);
                    captureEngine.Triggers.Add(caldavTrigger);
                }
                catch (Exception ex)
                {
                    this.Model.FireErrorOccurred(ex);
                }
            }
        
            if (triggerDocument.WebServiceEnabled == true)
            {
                Trigger webTrigger = new WebServiceTrigger(captureEngine, triggerDocument.WebServicePort);
                webTrigger.RequestNameDelegate = new Trigger.RequestName(OnRequestName);
                captureEngine.Triggers.Add(webTrigger);
            }
        
            if (triggerDocument.TimecodeBreakEnabled == true)
            {
                captureEngine.Triggers.Add(new BreakTrigger(captureEngine));
            }
        
            if (triggerDocument.RS422Enabled == true)
            {
                Trigger trigger = new RS422Trigger(captureEngine);
                trigger.RequestNameDelegate = new Trigger.RequestName(OnRequestName);
                captureEngine.Triggers.Add(trigger);
            }

            // The engine's clips and the model's clip dictionary are cleared before the engine is
            // initialized and capture starts, so no clip from an earlier session remains.
            try
            {
                captureEngine.Clear();
                this.Model.ClipDictionary.Clear();
                this.Model.InitializeEngine();
                captureEngine.StartCapture();
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, String.Format("TriggerDocumentViewModel: Activate Error: {0}", e.Message)); this.Model.FireErrorOccurred(e);
            }

            OnPropertyChanged("ManualStartStop");
        }

        /// <summary>
        /// Gives triggers the current clip-name template serialized to a string. It is read at
        /// request time, so later edits take effect.
        /// </summary>
        public void OnRequestName(out string name)
        {
            name = Model.Document.ClipName.Serialize();
        }

        public TokensDocument ClipName { get { return Model.Document.ClipName; } }

        /// <summary>
        /// The document stores the length in frames. The getter wraps it in a TimeCode at the video
        /// frame rate and the suggested drop-frame mode.
        /// </summary>
        public TimeCode ManualSegmentDuration
        {
            get
            {
                TriggerDocument triggerDocument = this.Model.Document;
                TimeCode manSegDurationTimeCode = new TimeCode(this.Model.Document.Video.FrameRate, this.Model.IsDropFrameSuggested) { TotalFrames = (int)triggerDocument.ManualSegmentDuration };

                return manSegDurationTimeCode;
            }
            set
            {
                TriggerDocument triggerDocument = this.Model.Document;
                int pos = value.TotalFrames;
                if (triggerDocument.ManualSegmentDuration != pos)
                {
                    triggerDocument.ManualSegmentDuration = (uint)pos;
                    OnPropertyChanged(new PropertyChangedEventArgs("ManualSegmentDuration"));
                }
            }
        }

        /// <summary>
        /// Together with SegmentIncrement and MaxSegments, this sets the range the Segments setter
        /// clamps to: whole steps from 1 to Int32.MaxValue.
        /// </summary>
        public double MinSegments
        {
            get {  return 1; }
        }

        public double SegmentIncrement
        {
            get { return 1; }
        }

        public double MaxSegments      
        {
            get { return Int32.MaxValue; }
        }

        /// <summary>
        /// Limits on ManualDuration applied by SetManualDuration: nine hours for one segment, and
        /// 23:59:59 when more than one segment is used.
        /// </summary>
        readonly TimeSpan MaxTotalDurationForSingleSegment = TimeSpan.FromHours(9);
        readonly TimeSpan MaxTotalDurationForMultipleSegments = new TimeSpan(23,59,59);

        public double Segments
        {
            get
            {
                var document = this.Model.Document.TriggerPrivate;                
                return document.Segments;
            }
            // The value is clamped to the Min and Max range, then truncated by the uint cast. For
            // example, 0 becomes 1 and 2.7 becomes 2.
            set
            {
                var document = this.Model.Document.TriggerPrivate;
                if (document.Segments != value)
                {
                    double newVal = value;
                    if (newVal > MaxSegments)
                    {
                        newVal = MaxSegments;
                    }
                    else if (newVal < MinSegments)
                    {
                        newVal = MinSegments;
                    }
                    document.Segments = (uint)newVal;

                    // Going back to one segment re-applies the lower nine-hour cap. A stored
                    // 12-hour duration is cut to 9 hours.
                    if (document.Segments == 1)
                        SetManualDuration(this.ManualDuration);
                    OnPropertyChanged("Segments");
                }
            }
        }

        public TimeCode ManualDuration
        {
            get
            {
                TriggerDocument triggerDocument = this.Model.Document;
                TimeCode manDurationTimeCode = new TimeCode(this.Model.Document.Video.FrameRate, this.Model.IsDropFrameSuggested) { TotalFrames = (int)triggerDocument.ManualDuration };

                return manDurationTimeCode;
            }
            set
            {
                SetManualDuration(value);
            }
        }

        /// <summary>
        /// Clamps the new duration to the cap for the current segment count. The cap is built at
        /// the value's own frame rate and drop-frame mode. At 25 fps non-drop, a 10-hour value
        /// (900000 frames) with one segment is stored as 810000. With several segments the cap is
        /// 86399 × 25 = 2159975 frames.
        /// </summary>
        private void SetManualDuration(TimeCode value)
        {
            TriggerDocument triggerDocument = this.Model.Document;
            double pos = value.TotalFrames;
            var max1 = TimeCode.FromTimeSpan(MaxTotalDurationForSingleSegment, value.FrameRate, value.DropFrame);
            var max2 = TimeCode.FromTimeSpan(MaxTotalDurationForMultipleSegments, value.FrameRate, value.DropFrame);
            var maxTimecode = Segments == 1.0 ? max1 : max2;
            if (value > maxTimecode)
                pos = (double)maxTimecode.TotalFrames;
            // Writes and notifies only on a real change. ManualStartStopEnabled is raised as well.
            if (triggerDocument.ManualDuration != pos)
            {
                triggerDocument.ManualDuration = (uint)pos;
                OnPropertyChanged(new PropertyChangedEventArgs("ManualDuration"));
                OnPropertyChanged(new PropertyChangedEventArgs("ManualStartStopEnabled"));
            }
        }

        public TimeCode BreakMaxDuration
        {
            get
            {
                TriggerDocument triggerDocument = this.Model.Document;
                TimeCode manDurationTimeCode = new TimeCode(this.Model.Document.Video.FrameRate, this.Model.IsDropFrameSuggested) { TotalFrames = (int)triggerDocument.BreakMaxDuration };

                return manDurationTimeCode;
            }
            // Stores the maximum break-clip length in frames. Zero makes StartBreakClip fall back
            // to nine hours.
            set
            {
                TriggerDocument triggerDocument = this.Model.Document;
                int pos = value.TotalFrames;
                if (triggerDocument.BreakMaxDuration != pos)
                {
                    triggerDocument.BreakMaxDuration = (uint)pos;
                    OnPropertyChanged(new PropertyChangedEventArgs("BreakMaxDuration"));
                }
            }
        }
        /// <summary>
        /// Both property names mean the clip-name template changed. ClipName and
        /// ManualStartStopEnabled are re-raised, since the start button depends on the name not
        /// being empty.
        /// </summary>
        private void OnClipNameViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TokensDocument" || e.PropertyName == "FileTokenString")
            {
                Model.IsDirty = hasClipNameChanged;
                hasClipNameChanged = true;
                OnPropertyChanged(new PropertyChangedEventArgs("ClipName"));
                OnPropertyChanged(new PropertyChangedEventArgs("ManualStartStopEnabled"));
            }
        }

        /// <summary>
        /// Removes the handlers attached in the constructor before the base class cleans up.
        /// </summary>
        public override void Dispose()
        {
            clipNameViewModel.PropertyChanged -= OnClipNameViewModelPropertyChanged;
            this.PropertyChanged -= OnBaseViewModelPropertyChanged;
            this.Model.CaptureEngine.SessionEvent -= Engine_SessionEvent;
            base.Dispose();
        }


    }
}
