/*
 * Drives a preview monitor panel from a DocumentModel. It listens to the model's PropertyChanged
 * events and, on the application dispatcher, raises its own notifications for the preview image,
 * its scaled height, the reviewed clip's title, the timecode digit images and four deck status
 * indicators. Deck status arrives as SonyData bytes plus the model's connection and locality
 * flags. The handler turns them into nullable flags, and the Indicator1 to Indicator4 getters map
 * those flags to a border, a fill and a text. The ImageSourceChanged subscription follows the
 * video preview flag through EventsEnabled, and relay commands pass cue, device and video wall
 * requests on to the model or the main window's view model.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// This viewmodel handles the preview monitor.
    /// </summary>
    internal class VideoMonitorViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// The underlying document model.
        /// </summary>
        DocumentModel documentModel;

        /// <summary>
        /// The background color for all indicators
        /// </summary>
        private Brush backgroundColor = new SolidColorBrush(Color.FromArgb(255, 202, 209, 172));

        /// <summary>
        /// The internal image source width.
        /// </summary>
        double imageSourceWidth;

        /// <summary>
        /// Indicator for the deck state
        /// </summary>
        bool? RS422isConnected = null;

        /// <summary>
        /// Indicator for the deck state
        /// </summary>
        bool? DeckIsLocal = null;

        /// <summary>
        /// Indicator for the clip state
        /// </summary>
        bool? TapeIn = null;

        /// <summary>
        /// Indicator for the alarm state
        /// </summary>
        bool? DeckIsInAlarm = null;

        /// <summary>
        /// The event enabled flag.
        /// </summary>
        bool eventsEnabled = false;

        /// <summary>
        /// The deck bitmap digit images.
        /// </summary>
        DeckBitmapImages deckBitmaps = new DeckBitmapImages();

        /// <summary>
        /// Command to respond to cue button (enabled).
        /// </summary>
        private ICommand cueCommand;

        /// <summary>
        /// Command to send a device command.
        /// </summary>
        private ICommand cueDeviceToCueCommand;

        /// <summary>
        /// Command to respond to send device command button (enabled).
        /// </summary>
        private ICommand sendDeviceCommandCommand;

        /// <summary>
        /// Command to respond to add to vide o wall button.
        /// </summary>
        private ICommand addToVideoWallCommand;

        /// <summary>
        /// Flag indicating whether we've been disposed.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="documentModel"></param>
        public VideoMonitorViewModel(DocumentModel documentModel)
        {
            // The model must be non-null, because the constructor and nearly every getter
            // dereference it.
            this.documentModel = documentModel;

            // Assigning through the setter raises ImageSourceWidth. ImageSourceHeight scales the
            // presentation from this width of 320.
            ImageSourceWidth = 320;

            // The handler is subscribed before the priming call below so that no model change is
            // missed. Dispose removes it again.
            this.documentModel.PropertyChanged += new PropertyChangedEventHandler(documentModel_PropertyChanged);

            // Runs the handler as if PreviewRequested had changed. This queues the first round of
            // notifications and sets EventsEnabled from Enabled, so ImageSourceChanged is
            // subscribed at once when video preview is already on.
            documentModel_PropertyChanged(this, new PropertyChangedEventArgs("PreviewRequested"));
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~VideoMonitorViewModel()
        {
            // This finalizer path runs only for instances that were never disposed, because an
            // explicit Dispose call suppresses finalization.
            Dispose();
        }
        
        /// <summary>
        /// Gives read-only access to the model, which AddToVideoWallCommand also passes to the
        /// video wall.
        /// </summary>
        public DocumentModel DocumentModel
        {
            get { return documentModel; }
        }

        #region handlers

        /// <summary>
        /// Handler for the model's events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void documentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler acts on three groups of property names and ignores all others. Each
            // group posts its work to the application dispatcher with BeginInvoke, so the
            // notifications are raised on the UI thread after this handler returns. When
            // Application.Current is null, nothing happens.
            if (e.PropertyName == "PreviewRequested" || e.PropertyName == "Presentation")
            {
                if (System.Windows.Application.Current != null)
                {
                    Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                    dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        // Every property that depends on the preview flag or the presentation is
                        // announced again. The getters read the model directly and cache nothing,
                        // so this is enough to refresh them.
                        this.OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSource"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSourceHeight"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("Info"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("IsClipBeingReviewed"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("JogWheelVisiblity"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("CueVisiblity"));

                        // Keeps the ImageSourceChanged subscription in step with the preview flag:
                        // it is on while preview is enabled and off while it is disabled.
                        EventsEnabled = Enabled;
                    }));
                }
            }
            else if (e.PropertyName == "CurrentTimeCode")
            {
                if (System.Windows.Application.Current != null)
                {
                    Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                    dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        // The digit images are swapped in place on the single DeckBitmapImages
                        // instance, which raises no notifications of its own. Raising DeckBitmaps
                        // below makes bindings that go through it read the digits again.
                        this.deckBitmaps.SetTimeCode(this.documentModel.CurrentTimeCode);

                        // Notify
                        this.OnPropertyChanged(new PropertyChangedEventArgs("DeckBitmaps"));
                    }));
                }
            }
            else if (e.PropertyName == "SonyData")
            {
                if (System.Windows.Application.Current != null)
                {
                    Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                    dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        // A null SonyData leaves all four indicator states as they were.
                        var sonyData = this.documentModel.SonyData;
                        if (sonyData != null)
                        {
                            bool? isConnected = documentModel.RS422IsConnected;
                            // Locality, tape and alarm are known only while RS422IsConnected is
                            // true; otherwise they become null, which blanks their indicators. For
                            // example, a disconnect sets DeckIsLocal, TapeIn and DeckIsInAlarm to
                            // null and RS422isConnected to false.
                            bool? deckIsLocal = (isConnected == true) ? documentModel.DeckIsLocal : (bool?)null;
                            // TapeIn is true when bit 0x0020 of SonyData[2] is clear.
                            bool? tapeIn = (isConnected == true) ? (sonyData[2] & 0x0020) == 0 : (bool?)null;
                            // The alarm is true if bit 0x0002 or bit 0x0004 of SonyData[10] is
                            // set, or if bit 0x0040 of SonyData[2] is set.
                            bool? deckIsInAlarm = (isConnected == true) ?
                                                (sonyData[10] & 0x0002) > 0 || (sonyData[10] & 0x0004) > 0 ||
                                                (sonyData[2] & 0x0040) > 0 :
                                                (bool?)null;

                            // Notify for deck locality indicator changes
                            if (deckIsLocal != DeckIsLocal)
                            {
                                // The lifted bool? comparison treats null as its own state, so
                                // notifications go out only on real transitions, such as null to
                                // true or true to false. The jog wheel and cue visibilities are
                                // announced with the locality indicator, so their
                                // CanSendDeviceCommand checks run again.
                                DeckIsLocal = deckIsLocal;
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator2Border"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator2Color"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator2Text"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("JogWheelVisiblity"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("CueVisiblity"));
                            }

                            // Notify for alarm state changes
                            if (deckIsInAlarm != DeckIsInAlarm)
                            {
                                // Only the alarm indicator depends on DeckIsInAlarm, so only its
                                // three properties are announced.
                                DeckIsInAlarm = deckIsInAlarm;
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator4Border"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator4Color"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator4Text"));
                            }

                            // Notify for tape status changes
                            if (tapeIn != TapeIn)
                            {
                                // A tape state change refreshes only the first indicator's border,
                                // fill and text.
                                TapeIn = tapeIn;
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator1Border"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator1Color"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator1Text"));
                            }

                            // Notify for connectivity changes
                            if (isConnected != RS422isConnected)
                            {
                                // Connectivity has its own indicator. The other three states were
                                // already nulled above when the connection drops.
                                RS422isConnected = isConnected;
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator3Border"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator3Color"));
                                this.OnPropertyChanged(new PropertyChangedEventArgs("Indicator3Text"));
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Image source changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void documentModel_ImageSourceChanged(object sender, EventArgs e)
        {
            // Notify
            this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSource"));
        }

        #endregion

        #region properties

        /// <summary>
        /// The monitor event enabled flag.
        /// </summary>
        bool EventsEnabled
        {
            get
            {
                return eventsEnabled;
            }

            set
            {
                // Only an actual change touches the subscription, so assigning true repeatedly
                // never adds ImageSourceChanged twice.
                var current = EventsEnabled;
                if (current != value)
                {
                    // Update
                    eventsEnabled = value;

                    // After Dispose the flag is still recorded, but the model's event is no longer
                    // touched. This means a dispatcher callback that was queued before disposal
                    // cannot subscribe the handler again.
                    if (disposed) 
                    {
                        return;
                    }

                    // Validation
                    if (eventsEnabled == true)
                    {
                        documentModel.ImageSourceChanged += new EventHandler(documentModel_ImageSourceChanged);
                    }
                    else
                    {
                        // Removing with a new delegate instance works because delegates with the
                        // same target and method compare equal.
                        documentModel.ImageSourceChanged -= new EventHandler(documentModel_ImageSourceChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The image source height.
        /// </summary>
        public double ImageSourceHeight
        {
            get
            {
                // The height stays 0 while preview is off or no presentation exists, which
                // collapses the image area.
                double height = 0;
                if (Enabled == true && documentModel.Presentation != null)
                {
                    // Keeps the presentation's aspect ratio. With a width of 320 and a 1920 by
                    // 1080 display, 320 / 1920 gives 0.1667, and times 1080 that is 180.
                    double heightPerWidth = ImageSourceWidth / documentModel.Presentation.DisplayWidth;
                    height = heightPerWidth * documentModel.Presentation.DisplayHeight;
                }
                return height;
            }
        }

        /// <summary>
        /// The image source width.
        /// </summary>
        public double ImageSourceWidth
        {
            get
            {
                return imageSourceWidth;
            }
            set
            {
                if (imageSourceWidth != value)
                {
                    // Update
                    imageSourceWidth = value;

                    // Notify
                    this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSourceWidth"));
                }
            }
        }

        /// <summary>
        /// The image source.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                // The getter returns null whenever video preview is disabled, so the monitor shows
                // nothing even if the model still holds a frame.
                ImageSource source = null;

                // Validation
                if (documentModel.Document.EnableVideoPreview == true)
                {
                    return documentModel.ImageSource;
                }
                return source;
            }            
        }

        /// <summary>
        /// Indicator if a clip is randomly being reviewed
        /// </summary>
        public bool IsClipBeingReviewed
        {
            get
            {
                // True whenever the model has a ClipBeingReviewed; Info uses this to decide
                // whether a title is shown.
                return documentModel.ClipBeingReviewed != null;
            }
        }

        /// <summary>
        /// The video preview information.
        /// </summary>
        public string Info
        {
            get
            {
                // Update
                string info = string.Empty;
                // Without a reviewed clip, the result stays empty.
                if (IsClipBeingReviewed == true)
                {
                    // Name of clip
                    info = ClipViewModel.GetClipTitle(documentModel.ClipBeingReviewed);
                }

                // Validation
                if (info.Length > 40)
                {
                    // A title longer than 40 characters keeps its first 20 and last 20 characters
                    // with "..." between them, giving 43 characters. For example, a 50-character
                    // title loses its middle 10 characters.
                    info = info.Substring(0, 20) + "..." + info.Substring(info.Length - 20, 20);
                }
                return info;
            }
        }

        /// <summary>
        /// The enabled flag.
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Reads straight through to the document, so bindings see changes made elsewhere
                // only after a notification is raised.
                return documentModel.Document.EnableVideoPreview;
            }
            set
            {
                // Validation
                if (value == false &&
                    documentModel.EngineState != EngineState.Active &&
                    documentModel.Document.EnableAudioPreview == false) 
                {
                    if (documentModel.EngineOperation == EngineOperation.Preview)
                    {
                        // The prompt is owned by the application's main window, so it opens over
                        // it.
                        var result = Controls.MessageBox.Show(
                            System.Windows.Application.Current.MainWindow, 
                            Resources.CloseMonitorWhilePreviewingMessage, 
                            Resources.CloseMonitorWhilePreviewingCaption, 
                            MessageBoxButton.YesNo, MessageBoxImage.Hand);
                        if (result == MessageBoxResult.Yes)
                        {
                            documentModel.StopEngine();
                        }
                    }
                    else
                    {
                        documentModel.StopPlayback();
                    }
                }

                // Update
                if (System.Windows.Application.Current != null)
                {
                    // The notifications are queued before the document flag is written. When this
                    // setter runs on the UI thread, BeginInvoke delays them until after the write,
                    // so the getters read the new value.
                    Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                    dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        this.OnPropertyChanged("Enabled");
                        this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSource"));
                        this.OnPropertyChanged(new PropertyChangedEventArgs("ImageSourceHeight"));
                    }));
                }

                documentModel.Document.EnableVideoPreview = value;
            }
        }

        /// <summary>
        /// Border brush for the indicator label.
        /// </summary>
        public Brush Indicator4Border
        {
            // The alarm indicator is drawn only during an alarm: null and false both give a
            // transparent border, and true gives dark red.
            get
            {
                // Validation
                if (DeckIsInAlarm.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (DeckIsInAlarm.Value == false)
                {
                    return Brushes.Transparent;
                }

                return Brushes.DarkRed;
            }
        }

        /// <summary>
        /// Background brush for the indicator label.
        /// </summary>
        public Brush Indicator4Color
        {
            // The fill appears only while DeckIsInAlarm is true.
            get
            {
                // Validation
                if (DeckIsInAlarm.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (DeckIsInAlarm.Value == false)
                {
                    return Brushes.Transparent;
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Text to display in the indicator label.
        /// </summary>
        public string Indicator4Text
        {
            // The text reads ALARM only while the alarm is true; an unknown state and a cleared
            // alarm both give empty text.
            get
            {
                // Validation
                if (DeckIsInAlarm.HasValue == false)
                {
                    return "";
                }
                else if (DeckIsInAlarm.Value == false)
                {
                    return "";
                }

                return "ALARM";
            }
        }

        /// <summary>
        /// Border brush for the indicator label.
        /// </summary>
        public Brush Indicator1Border
        {
            // The tape indicator is visible only when TapeIn is true; unknown and no tape both
            // stay transparent.
            get
            {
                // Validation
                if (TapeIn.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (TapeIn.Value == false)
                {
                    return Brushes.Transparent;
                }

                return Brushes.DimGray;
            }
        }

        /// <summary>
        /// Background brush for the indicator label.
        /// </summary>
        public Brush Indicator1Color
        {
            // The shared indicator fill is used only when a tape is reported.
            get
            {
                // Validation
                if (TapeIn.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (TapeIn.Value == false)
                {
                    return Brushes.Transparent;
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Text to display in the indicator label.
        /// </summary>
        public string Indicator1Text
        {
            // The text shows TAPE IN only for a true state.
            get
            {
                // Validation
                if (TapeIn.HasValue == false)
                {
                    return "";
                }
                else if (TapeIn.Value == false)
                {
                    return "";
                }

                return "TAPE IN";
            }
        }

        /// <summary>
        /// Border brush for the indicator label.
        /// </summary>
        public Brush Indicator3Border
        {
            // An unknown connection shows nothing. A lost connection is flagged with a dark red
            // border and a live one with dim gray.
            get
            {
                // Validation
                if (RS422isConnected.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (RS422isConnected.Value == false)
                {
                    return Brushes.DarkRed;
                }

                return Brushes.DimGray;
            }
        }

        /// <summary>
        /// Background brush for the indicator label.
        /// </summary>
        public Brush Indicator3Color
        {
            // Both known connection states use the shared indicator fill; only null is
            // transparent.
            get
            {
                // Validation
                if (RS422isConnected.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (RS422isConnected.Value == false)
                {
                    return backgroundColor;
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Text to display in the indicator label.
        /// </summary>
        public string Indicator3Text
        {
            // The text reads NO RS422 for a lost connection and RS422 for a live one; it is empty
            // while the state is unknown.
            get
            {
                // Validation
                if (RS422isConnected.HasValue == false)
                {
                    return "";
                }
                else if (RS422isConnected.Value == false)
                {
                    return "NO RS422";
                }

                return "RS422";
            }
        }

        /// <summary>
        /// Border brush for the indicator label.
        /// </summary>
        public Brush Indicator2Border
        {
            // The locality indicator shows a dim gray border for remote and a dark red border for
            // local.
            get
            {
                // Validation
                if (DeckIsLocal.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (DeckIsLocal.Value == false)
                {
                    return Brushes.DimGray;
                }

                return Brushes.DarkRed;
            }
        }

        /// <summary>
        /// Background brush for the indicator label.
        /// </summary>
        public Brush Indicator2Color
        {
            // Both known locality states use the shared fill; only null is transparent.
            get
            {
                // Validation
                if (DeckIsLocal.HasValue == false)
                {
                    return Brushes.Transparent;
                }
                else if (DeckIsLocal.Value == false)
                {
                    return backgroundColor;
                }

                return backgroundColor;
            }
        }

        /// <summary>
        /// Text to display in the indicator label.
        /// </summary>
        public string Indicator2Text
        {
            // The text reads REMOTE for false and LOCAL for true, and is empty while the deck is
            // unknown or disconnected.
            get
            {
                // Validation
                if (DeckIsLocal.HasValue == false)
                {
                    return "";
                }
                else if (DeckIsLocal.Value == false)
                {
                    return "REMOTE";
                }

                return "LOCAL";
            }
        }

        /// <summary>
        /// The deck bitmaps.
        /// </summary>
        public DeckBitmapImages DeckBitmaps
        {
            // The getter always returns the same instance; its contents change only through
            // SetTimeCode.
            get
            {
                return deckBitmaps;
            }
        }
        /// <summary>
        /// Holds one bitmap for each timecode digit and a separator, so the view can draw hours,
        /// minutes, seconds and frames from images. The static constructor loads the ten digit
        /// bitmaps and two separator bitmaps once, and all instances share them. SetTimeCode picks
        /// images from that shared set using the tens and units of each field, and the getters
        /// expose the current choice.
        /// </summary>
        public class DeckBitmapImages
        {
            /// <summary>
            /// All digits.
            /// </summary>
            private static BitmapImage[] digitImages;

            /// <summary>
            /// Drop frame images.
            /// </summary>
            private static BitmapImage dropFrameImage;
            /// <summary>
            /// Non Drop frame images.
            /// </summary>
            private static BitmapImage nonDropFrameImage;


            /// <summary>
            /// Frame digit one.
            /// </summary>
            private BitmapImage frameDigit1;

            /// <summary>
            /// Frame digit two.
            /// </summary>
            private BitmapImage frameDigit2;

            /// <summary>
            /// Second digit one.
            /// </summary>
            private BitmapImage secondDigit1;

            /// <summary>
            /// second digit two.
            /// </summary>
            private BitmapImage secondDigit2;

            /// <summary>
            /// Minute digit one.
            /// </summary>
            private BitmapImage minuteDigit1;

            /// <summary>
            /// Minute digit two.
            /// </summary>
            private BitmapImage minuteDigit2;

            /// <summary>
            /// Hour digit one.
            /// </summary>
            private BitmapImage hourDigit1;

            /// <summary>
            /// Hour digit two.
            /// </summary>
            private BitmapImage hourDigit2;

            /// <summary>
            /// Drop frame.
            /// </summary>
            private BitmapImage dropFrame;


            /// <summary>
            /// Static constructor.
            /// </summary>
            static DeckBitmapImages()
            {
                // Update
                digitImages = new BitmapImage[10];
                // The semicolon image is used for drop-frame timecode and the colon image for
                // non-drop frame. Both load from application pack resources.
                dropFrameImage = new BitmapImage(new Uri("pack://application:,,,/Resources/TimeCodeSemiColon.png"));
                nonDropFrameImage = new BitmapImage(new Uri("pack://application:,,,/Resources/TimeCodeColon.png"));
                // digitImages[n] holds the resource TimeCode{n}.png, so each array index equals
                // its digit value, 0 through 9.
                for (int inx = 0; inx < digitImages.Length; inx++)
                {
                    // Compute
                    var source = String.Format("pack://application:,,,/Resources/TimeCode{0}.png", inx);

                    // Update
                    digitImages[inx] = new BitmapImage(new Uri(source));
                }
            }

            /// <summary>
            /// Frame digit one.
            /// </summary>
            public BitmapImage FrameDigit1
            {
                // This is null until the first non-null timecode is set, as are the other digit
                // getters.
                get
                {
                    return frameDigit1;
                }
            }

            /// <summary>
            /// Frame digit two.
            /// </summary>
            public BitmapImage FrameDigit2
            {
                get
                {
                    return frameDigit2;
                }
            }

            /// <summary>
            /// Second digit one.
            /// </summary>
            public BitmapImage SecondDigit1
            {
                get
                {
                    return secondDigit1;
                }
            }

            /// <summary>
            /// second digit two.
            /// </summary>
            public BitmapImage SecondDigit2
            {
                get
                {
                    return secondDigit2;
                }
            }

            /// <summary>
            /// Minute digit one.
            /// </summary>
            public BitmapImage MinuteDigit1
            {
                get
                {
                    return minuteDigit1;
                }
            }

            /// <summary>
            /// Minute digit two.
            /// </summary>
            public BitmapImage MinuteDigit2
            {
                get
                {
                    return minuteDigit2;
                }
            }

            /// <summary>
            /// Hour digit one.
            /// </summary>
            public BitmapImage HourDigit1
            {
                get
                {
                    return hourDigit1;
                }
            }

            /// <summary>
            /// Hour digit two.
            /// </summary>
            public BitmapImage HourDigit2
            {
                get
                {
                    return hourDigit2;
                }
            }

            /// <summary>
            /// Drop frame.
            /// </summary>
            public BitmapImage DropFrame
            {
                get
                {
                    return dropFrame;
                }
            }

            /// <summary>
            /// The separator.
            /// </summary>
            public BitmapImage Separator
            {
                get
                {
                    // Validation
                    if (frameDigit1 == null)
                    {
                        // Nothing is drawn until a timecode has been set. After that the separator
                        // is the colon image, whatever the value of DropFrame.
                        return null;
                    }
                    
                    // Compute
                    return nonDropFrameImage;
                }
            }

            /// <summary>
            /// Sets the internal state based on the incoming timecode.
            /// </summary>
            /// <param name="timecode"></param>
            public void SetTimeCode(TimeCode timecode)
            {
                // Validation
                if (timecode != null)
                {
                    // Update
                    frameDigit1 = digitImages[timecode.Frames / 10];
                    // Each field is split into tens and units, which index digitImages, so every
                    // field must lie between 0 and 99. For example, Frames 23 selects images 2 and
                    // 3. A null timecode leaves the previous digits on screen.
                    frameDigit2 = digitImages[timecode.Frames % 10];
                    secondDigit1 = digitImages[timecode.Seconds / 10];
                    secondDigit2 = digitImages[timecode.Seconds % 10];
                    minuteDigit1 = digitImages[timecode.Minutes / 10];
                    minuteDigit2 = digitImages[timecode.Minutes % 10];
                    hourDigit1 = digitImages[timecode.Hours / 10];
                    hourDigit2 = digitImages[timecode.Hours % 10];
                    // DropFrame selects the semicolon image; otherwise the colon image is used.
                    dropFrame = (timecode.DropFrame == true) ? dropFrameImage : nonDropFrameImage;
                }
            }
        }

        /// <summary>
        /// Visibility of the cue button that goes to the cue point.
        /// </summary>
        public Visibility CueVisiblity
        {
            get
            {
                // Update
                var visibility = Visibility.Collapsed;
                
                // Validation
                DocumentModel.PlaybackEngineAndDeckCommand command = DocumentModel.PlaybackEngineAndDeckCommand.GoToFrame;  // moving frames means the device is in local mode
                // The cue button is visible only when the model would accept GoToFrame right now.
                // The check runs again whenever CueVisiblity is announced, which happens on
                // preview, presentation or locality changes.
                var result = documentModel.CanSendDeviceCommand(command);
                if (result == true)
                {
                    visibility = Visibility.Visible;
                }
                return visibility;
            }
        }

        /// <summary>
        /// Visibility of the jog wheel by itself.
        /// </summary>
        public Visibility JogWheelVisiblity
        {
            get
            {
                // Update
                var visibility = Visibility.Collapsed;

                // Validation
                DocumentModel.PlaybackEngineAndDeckCommand command = DocumentModel.PlaybackEngineAndDeckCommand.StepForward;  // stepping frames means the device is in local mode
                // The jog wheel appears only when StepForward is currently accepted by the model.
                // It is refreshed at the same points as the cue button.
                var result = documentModel.CanSendDeviceCommand(command);
                if (result == true)
                {
                    visibility = Visibility.Visible;
                }
                return visibility;
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Cue command.
        /// </summary>
        public ICommand CueCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding shares one
                // RelayCommand. The lambdas pass the command parameter through.
                if (cueCommand == null)
                {
                    cueCommand = new RelayCommand(param => this.OnCueCommand(param), param => this.OnCanCueCommand(param));
                }
                
                return cueCommand;
            }
        }

        /// <summary>
        /// Cue device to cue command.
        /// </summary>
        public ICommand CueDeviceToCueCommand
        {
            get
            {
                if (cueDeviceToCueCommand == null)
                {
                    // The command is cached in the same way as CueCommand. Its availability
                    // depends on a cue having been stored.
                    cueDeviceToCueCommand = new RelayCommand(param => this.OnCueDeviceToCueCommand(param), param => this.OnCanCueDeviceToCueCommand(param));
                }
                return cueDeviceToCueCommand;
            }
        }

        /// <summary>
        /// OnCueCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private void OnCueCommand(object parameter)
        {
            // Stores the current timecode as the cue point, which CueDeviceToCueCommand later
            // sends. If CurrentTimeCode is null, the cue is cleared and the cue-to-device command
            // becomes unavailable.
            documentModel.CueTimeCode = documentModel.CurrentTimeCode;
        }

        /// <summary>
        /// OnCanCueCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private Boolean OnCanCueCommand(object parameter)
        {
            // Cueing is always allowed.
            return true;
        }

        /// <summary>
        /// OnCueDeviceToCueCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private void OnCueDeviceToCueCommand(object parameter)
        {
            // Sends a GoToTimeCode device command that carries the stored cue.
            PlaybackEngineAndDeckCommandArgs args = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.GoToTimeCode, documentModel.CueTimeCode);
            documentModel.SendDeviceCommand(args);
        }

        /// <summary>
        /// OnCanCueDeviceToCueCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private Boolean OnCanCueDeviceToCueCommand(object parameter)
        {
            // The command is available only once a cue has been stored.
            return documentModel.CueTimeCode != null;
        }

        /// <summary>
        /// Send device command.
        /// </summary>
        public ICommand SendDeviceCommandCommand
        {
            get
            {
                if (sendDeviceCommandCommand == null)
                {
                    // The view supplies, as the command parameter, the
                    // PlaybackEngineAndDeckCommandArgs that each button sends, so one command
                    // serves every device button.
                    sendDeviceCommandCommand = new RelayCommand(param => this.OnRequestSendDeviceCommand(param), param => this.OnCanSendDeviceCommand(param));
                }
                return sendDeviceCommandCommand;
            }
        }

        /// <summary>
        /// Add item to video wall.
        /// </summary>
        public ICommand AddToVideoWallCommand
        {
            get
            {
                if (addToVideoWallCommand == null)
                {
                    // The command is cached like the others; its availability depends on the main
                    // window having a video wall view model.
                    addToVideoWallCommand = new RelayCommand(param => this.OnRequestAddToVideoWallCommand(param), param => this.OnCanRequestAddToVideoWallCommand(param));
                }
                return addToVideoWallCommand;
            }
        }

        /// <summary>
        /// OnRequestSendDeviceCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private void OnRequestSendDeviceCommand(object parameter) 
        {
            // The can-execute check below allows this only for PlaybackEngineAndDeckCommandArgs
            // that the model accepts.
            documentModel.SendDeviceCommand(parameter as PlaybackEngineAndDeckCommandArgs);
        }

        /// <summary>
        /// OnCanSendDeviceCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private Boolean OnCanSendDeviceCommand(object parameter) 
        {
            // Any other parameter type, or null, disables the command.
            var args = parameter as PlaybackEngineAndDeckCommandArgs;
            if (args == null)
            {
                return false;
            }
            var command = args.Command;
            return documentModel.CanSendDeviceCommand(command);
        }

        /// <summary>
        /// OnRequestAddToVideoWallCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private void OnRequestAddToVideoWallCommand(object parameter)
        {
            // Checks the video wall view model again before adding, so an execute that arrives
            // without a prior can-execute query still does not call a null view model.
            if (OnCanRequestAddToVideoWallCommand(null))
            {
                (System.Windows.Application.Current as Obratia.Soa.Application.Pipeline.App).MainWindowViewModel.VideoWallViewModel.AddVideoWallItem(DocumentModel);
            }
        }

        /// <summary>
        /// OnCanRequestAddToVideoWallCommand.
        /// <param name="parameter"></param>
        /// </summary>
        private Boolean OnCanRequestAddToVideoWallCommand(object parameter)
        {
            // Treats Application.Current as the pipeline App. The command is enabled only when its
            // main window view model has a VideoWallViewModel.
            return (System.Windows.Application.Current as Obratia.Soa.Application.Pipeline.App).MainWindowViewModel.VideoWallViewModel != null;
        }
        #endregion

        #region IDisposable members

        /// <summary>
        /// Dispose pattern.
        /// </summary>
        public void Dispose()
        {
            // The flag is set first so that later EventsEnabled changes no longer touch the
            // model's event.
            disposed = true;

            // De reg
            documentModel.PropertyChanged -= new PropertyChangedEventHandler(documentModel_PropertyChanged);
            // The handler is removed unconditionally, whether or not EventsEnabled had subscribed
            // it.
            documentModel.ImageSourceChanged -= new EventHandler(documentModel_ImageSourceChanged);
            // Clearing the cached commands makes the next getter access build new ones. The two
            // cue commands are kept.
            sendDeviceCommandCommand = null;
            addToVideoWallCommand = null;

            // Release
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
