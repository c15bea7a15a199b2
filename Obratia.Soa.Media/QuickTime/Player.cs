/*
 * Shows and controls a QuickTime movie inside a native window handle. The constructor starts QTML
 * and the movie toolbox and gives the window a graphics port, and Dispose undoes these in reverse
 * order. Open and OpenTifo each call Close first, make the window's port current, and build a
 * movie from a file's data reference. Both then share OpenController, which fits the movie to the
 * stored size, attaches a hidden controller, starts playback and looks up a timecode track. The
 * window, movie, controller, timecode and reference handles are shared state: Close clears it, and
 * the playback, position, volume and timecode methods read it, while MessageHook passes the
 * window's messages to the controller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obratia.Soa.Media.QuickTime
{
    /// <summary>
    /// Plays movies inside a native window.
    /// </summary>
    public class Player: IDisposable
    {
        /// <summary>
        /// Native window handle; MessageHook replaces it on WM_CREATE and sets it to zero on
        /// WM_CLOSE or WM_DESTROY, as Dispose does.
        /// </summary>
        private IntPtr window = IntPtr.Zero;
        private IntPtr movie = IntPtr.Zero;
        private IntPtr controller = IntPtr.Zero;
        /// <summary>
        /// Media of the movie's first timecode track, or zero when the movie has none; GetTimeCode
        /// returns null while it is zero.
        /// </summary>
        private IntPtr timecode = IntPtr.Zero;
        /// <summary>
        /// Backing delegate for ImportProgressChanged; the synchronized accessors lock the
        /// instance, so concurrent subscribe and unsubscribe calls do not lose each other's
        /// changes.
        /// </summary>
        private ImportProgressChangedEventHandler importProgressChanged;
        /// <summary>
        /// Target controller size in pixels; it is cast to short whenever a Rect is built, so
        /// values above 32767 wrap.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Data reference for the open file, owned by the player and disposed by Close.
        /// </summary>
        private DataReference reference;
        /// <summary>
        /// The delegates given to native callbacks are kept in fields so the garbage collector
        /// cannot collect them while QuickTime may still call them.
        /// </summary>
        private MovieProgressProcedure progress;
        private MovieControllerActionFilterCallback action;
   
        /// <summary>
        /// Occurs when the progress of an import changes.
        /// </summary>
        public event ImportProgressChangedEventHandler ImportProgressChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                importProgressChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                importProgressChanged -= value;
            }
        }

        private const int WM_CREATE = 0x0001;
        private const int WM_DESTROY = 0x0002;
        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Initializes the player for the given window and size.
        /// </summary>
        public Player(IntPtr window, int width, int height)
        {
            // QTML must be initialized before EnterMovies, and the port association needs both.
            QTML.Initialize(QTML.Options.Default);
            Movies.EnterMovies();

            this.window = window;
            // Gives the window a QuickDraw port, which Open and OpenTifo later fetch with
            // GetNativeWindowPort.
            QTML.CreatePortAssociation(this.window, IntPtr.Zero, 0);

            this.width = width;
            this.height = height;
        }

        ~Player()
        {
            // The finalizer runs the same teardown as an explicit Dispose.
            Dispose();
        }

        public void Dispose()
        {
            // Releases the controller, movie and reference before the port and toolbox they depend
            // on are torn down.
            Close();

            IntPtr port = Quickdraw.GetNativeWindowPort(window);
            QTML.DestroyPortAssociation(port);
            window = IntPtr.Zero;

            Movies.ExitMovies();
            QTML.Terminate();

            // Stops the finalizer from repeating this teardown after an explicit call.
            GC.SuppressFinalize(this);
        }

        private void OpenController()
        {
            Rect rect = new Rect();
            Movies.GetMovieBox(movie, ref rect);

            // Moves the movie box so its top-left corner is at 0,0; a box with Left 10 and Top 20
            // is offset by -10 and -20, keeping its size.
            Quickdraw.MacOffsetRect(ref rect, (short) -rect.Left, (short) -rect.Top);
            Movies.SetMovieBox(movie, ref rect);

            // Only the bottom-right corner changes, giving a rectangle from 0,0 to width,height;
            // ScaleMovieToFit scales the movie into it and NotVisible hides the controller bar.
            rect.Bottom = (short) height;
            rect.Right = (short) width;

            controller = Movies.NewMovieController(movie, ref rect, 
                NewMovieControllerFlags.ScaleMovieToFit | NewMovieControllerFlags.NotVisible );
            
            if(controller == IntPtr.Zero)
            {
                throw new NullReferenceException("Cant create a movie controller");
            }

            // Routes every controller action through ActionFilter.
            action = new MovieControllerActionFilterCallback(ActionFilter);
            Movies.MCSetActionFilter(controller, action);

            MovieControllerFlags flags = 0;
            // Reads the current flags first, so adding UseWindowPalette keeps the other flags as
            // they were.
            Movies.MCDoAction(controller, MovieControllerAction.GetFlags, ref flags);
            flags |= MovieControllerFlags.UseWindowPalette;
            Movies.MCDoAction(controller, MovieControllerAction.SetFlags, flags);

            // Playback starts as soon as a movie is opened, by either Open or OpenTifo.
            Movies.StartMovie(movie);

            // Time code
            int index = 1; //only one
            // Index 1 selects the first timecode track. If there is none, timecode stays zero, as
            // Close left it.
            IntPtr track = Movies.GetMovieIndTrackType(movie, index, OSType.tmcd, MovieTrackFlags.MediaType);
            if(track == IntPtr.Zero)
            {
                return;
            }

            // Keeps the track's media rather than the track, because GetTimeCode needs the media's
            // handler, time scale and duration.
            timecode = Movies.GetTrackMedia(track);
        }

        public void Open(string path)
        {
            // Releases any earlier movie, controller and reference so their handles are not
            // overwritten while still live.
            Close();

            IntPtr port = Quickdraw.GetNativeWindowPort(window);
            // Makes the window's port the current graphics world before the movie is created.
            Quickdraw.SetGWorld(port, IntPtr.Zero);

            reference = DataReference.GetDataReferenceForPath(path, QTPathStyle.Windows);
            if(reference == null)
            {
                throw new ApplicationException("Error creating data reference");
            }

            short resId = 0;
            // Creates an active movie straight from the file's data reference; a nonzero OSErr
            // aborts with that code attached to the exception.
            OSErr res = Movies.NewMovieFromDataRef(out movie, NewMovieFlags.Active, out resId, reference.Handle, reference.Type);
            if(res != OSErr.noErr)
            {
                throw new QuickTimeException("Cant open the movie", res);
            }

            OpenController();
        }

        public void OpenTifo(string path)
        {
            // Same setup as Open, but here the movie starts empty and is filled by the default
            // importer component for the TIF type, with progress reported through
            // ImportProgressChanged.
            Close();

            IntPtr port = Quickdraw.GetNativeWindowPort(window);
            Quickdraw.SetGWorld(port, IntPtr.Zero);

            reference = DataReference.GetDataReferenceForPath(path, QTPathStyle.Windows);
            if(reference == null)
            {
                throw new ApplicationException("Error creating data reference");
            }

            movie = Movies.NewMovie(NewMovieFlags.Active);
            if(movie == IntPtr.Zero)
            {
                throw new NullReferenceException("Cant create a movie controller");
            }

            IntPtr importer;
            OSErr res = Components.OpenADefaultComponent(OSType.MovieImportType, OSType.TIF, out importer);
            if(res != OSErr.noErr)
            {
                throw new QuickTimeException("Unable to open TIFO importer", res);
            }

            // Progress function
            progress = new MovieProgressProcedure(MovieProgress);
            // The importer calls MovieProgress during the import; the context value is 0 because
            // MovieProgress ignores it.
            ComponentResult cres= QuickTimeComponents.MovieImportSetProgressProc(importer, progress, 0);
            if(cres != ComponentResult.NoError)
            {
                // Both failure paths after the importer opens close it before throwing.
                Components.CloseComponent(importer);
                throw new QuickTimeException("Error assigning progress function", cres);
            }

            // Import the data
            IntPtr usedTrack;
            int usedTime;
            // CreateTrack asks the importer to add a new track; the same variable then receives
            // the flags the importer returns.
            MovieImportFlags flags = MovieImportFlags.CreateTrack;
            
            cres = QuickTimeComponents.MovieImportDataRef(importer, reference.Handle, reference.Type, movie, IntPtr.Zero,
                out usedTrack, 0, out usedTime, flags, out flags);
            if(cres != ComponentResult.NoError)
            {
                Components.CloseComponent(importer);
                throw new QuickTimeException("Unable to import movie", cres);
            }

            // The importer is needed only for the import; the movie keeps the track it made.
            Components.CloseComponent(importer);

            OpenController();            
        }

        /// <summary>
        /// Closes the opened movie, if any.
        /// </summary>
        public void Close()
        {
            // The controller is disposed before the movie it was made for, and each handle is
            // zeroed so a repeated Close skips it.
            if(controller != IntPtr.Zero)
            {
                Movies.DisposeMovieController(controller);
                controller = IntPtr.Zero;
            }

            if(movie != IntPtr.Zero)
            {
                Movies.DisposeMovie(movie);
                movie = IntPtr.Zero;
                // The timecode media belongs to the movie, so its handle is cleared together with
                // the movie's.
                timecode = IntPtr.Zero;
            }

            if(reference != null)
            {
                reference.Dispose();                
                reference = null;
            }
        }

        /// <summary>
        /// Returns 0 for every action, so the filter only observes: Idle returns at once, and
        /// controller size changes and movie changes are written to the trace when verbose tracing
        /// is on.
        /// </summary>
        private byte ActionFilter(IntPtr controller, ref MovieControllerAction action, IntPtr parameters)
        {
            if(action == MovieControllerAction.Idle)
            {
                return 0;
            }

            if(action == MovieControllerAction.ControllerSizeChanged)
            {
                Rect rect = new Rect();
                // Reads the bounds from the player's own controller field, and only traces them
                // when the call succeeds.
                ComponentResult cres = Movies.MCGetControllerBoundsRect(this.controller, ref rect);
                if(cres == ComponentResult.NoError)
                {
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, 
                        String.Format("controller size changed {0},{1}", rect.Right, rect.Bottom), "Player.ActionFilter");                    
                }                
            }

            
            if(action == MovieControllerAction.MovieChanged)
            {
                System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, 
                    String.Format("movie changed"), "Player.ActionFilter");                    
            }

            return 0;
        }

        /// <summary>
        /// Forwards the importer's progress value as a double to any subscribers; the message,
        /// operation and context are ignored and noErr is always returned.
        /// </summary>
        private OSErr MovieProgress(IntPtr movie, MovieProgressMessage message, MovieProgressOperation operation, Fixed progress, int context)
        {
            if(this.importProgressChanged != null)
            {
                importProgressChanged(progress.DoubleValue);
            }
            return OSErr.noErr;
        }

        /// <summary>
        /// Window procedure hook to process messages from the window.
        /// </summary>
        public IntPtr MessageHook(IntPtr window, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Translates the message into a Mac event and offers it to the controller, but only
            // when the window has a port and a controller exists.
            IntPtr port = Quickdraw.GetNativeWindowPort(window);
            if(port != IntPtr.Zero)
            {
                EventRecord macEvent = new EventRecord();
                Msg nativeEvent = new Msg { Window = window, Message = message, WParam = wParam, LParam = lParam };
                QTML.NativeEventToMacEvent(ref nativeEvent, ref macEvent);

                if(controller != IntPtr.Zero)
                {
                    Movies.MCIsPlayerEvent(controller, ref macEvent);
                }
            }

            switch(message)
            {
                // A newly created window gets its own port association and becomes the player's
                // window.
                case WM_CREATE: // 0x0001
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "WM_CREATE message received", "Player.MessageHook");                    
                    QTML.CreatePortAssociation(window, IntPtr.Zero, 0);
                    this.window = window;
                    break;

                case WM_CLOSE: // 0x0010
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "WM_CLOSE message received", "Player.MessageHook");                    
                    // port was read before the switch, so this removes the association of the
                    // window that is closing.
                    QTML.DestroyPortAssociation(port);
                    this.window = IntPtr.Zero;
                    break;

                case WM_DESTROY: //0x0002
                    System.Diagnostics.Trace.WriteLineIf(Namespace.TraceVerbose, "WM_DESTROY message received", "Player.MessageHook");                    
                    QTML.DestroyPortAssociation(port);
                    this.window = IntPtr.Zero;
                    break;
            }
            // handled is left unchanged and zero is returned for every message.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Causes the player to update its layout.
        /// </summary>
        public void Resize(int width, int height)
        {
            // The size is stored even without a controller, so the next OpenController uses it.
            this.width = width;
            this.height = height;
            if(controller != IntPtr.Zero)
            {
                // Resizes the controller bounds to the new size; with ScaleMovieToFit the movie is
                // scaled to match.
                Rect rect = new Rect(0, 0, (short) height, (short) width);
                Movies.MCSetControllerBoundsRect(controller, ref rect);
            }
        }

        /// <summary>
        /// Starts playback at normal rate.
        /// </summary>
        public void Play()
        {
            // Rate One plays at normal speed; Pause sets Zero, which halts playback while keeping
            // the position.
            Movies.SetMovieRate(movie, Fixed.One);
        }

        /// <summary>
        /// Pauses playback at the current position.
        /// </summary>
        public void Pause()
        {
            Movies.SetMovieRate(movie, Fixed.Zero);
        }

        /// <summary>
        /// Returns the play rate
        /// </summary>
        /// <returns></returns>
        public Fixed GetPlayRate()
        {
            return Movies.GetMovieRate(movie);
        }
        
        /// <summary>
        /// Sets the play rate.
        /// </summary>
        /// <param name="rate">
        /// </param>
        public void SetPlayRate(Fixed rate)
        {
            Movies.SetMovieRate(movie, rate);
        }
        
        /// <summary>
        /// Gets the movie duration in seconds.
        /// </summary>
        public double GetDuration()
        {
            // Duration is in movie time-scale units; a duration of 1800 at a scale of 600 gives 3
            // seconds.
            return (double) Movies.GetMovieDuration(movie) / (double) Movies.GetMovieTimeScale(movie);
        }

        /// <summary>
        /// Gets the current playback position in seconds.
        /// </summary>
        /// <returns></returns>
        public double GetPosition()
        {
            // Passing zero asks for no time record; 900 units at a scale of 600 gives 1.5 seconds.
            int time = Movies.GetMovieTime(movie, IntPtr.Zero); 
            return (double) time / (double) Movies.GetMovieTimeScale(movie);
        }

        /// <summary>
        /// Sets the current playback position in seconds.
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public void SetPosition(double position)
        {
            // Converts seconds to movie units and truncates; 1.25 seconds at a scale of 600
            // becomes 750.
            int time = (int) (position * Movies.GetMovieTimeScale(movie));
            Movies.SetMovieTimeValue(movie, time);
        }

        /// <summary>
        /// Gets the movie time code at the current playback position.
        /// </summary>
        /// <returns></returns>
        public TimeCode GetTimeCode()
        {
            // No timecode track was found when the movie was opened.
            if(timecode == IntPtr.Zero)
            {
                return null;
            }

            IntPtr handler = Movies.GetMediaHandler(timecode);
            // Converts the movie position to timecode media units by way of seconds, since the two
            // time scales can differ; 1.5 seconds at a media scale of 2997 gives 4495.
            double posSec = Movies.GetMovieTime(movie, IntPtr.Zero) / (double) Movies.GetMovieTimeScale(movie);
            int time = (int) (posSec * Movies.GetMediaTimeScale(timecode));
            int frameNumber = 0;
            
            // Clamps the time into 0 through duration minus one, so a position past the end reads
            // the last timecode sample.
            if(time < 0)
            {
                time = 0;
            }
            if(time >= Movies.GetMediaDuration(timecode))
            {
                time = Movies.GetMediaDuration(timecode) - 1;
            }

            TimeCodeDef tcDef = new TimeCodeDef();
            TimeCodeRecord tcRecord = new TimeCodeRecord();
            ComponentResult res = QuickTimeComponents.TCGetTimeCodeAtTime(handler, time, out frameNumber, out tcDef, out tcRecord, IntPtr.Zero);
            if(res != ComponentResult.NoError)
            {
                throw new QuickTimeException("Error getting timecode sample information", res);
            }

            // Builds the result from the hours, minutes, seconds and frames record plus the
            // definition's time scale, frame duration, number of frames and drop-frame flag.
            return TimeCode.FromTime(
                new TimeCodeTime { Hours = tcRecord.Hours, Minutes = tcRecord.Minutes, Seconds = tcRecord.Seconds, Frames = tcRecord.Frames }, 
                tcDef.TimeScale, tcDef.FrameDuration, (int) tcDef.NumberOfFrames, (tcDef.Flags & TimeCodeFlags.DropFrame) != 0);
        }

        /// <summary>
        /// Sets the audio volume.
        /// </summary>
        /// <param name="volume">The volume.</param>
        public void SetVolume(short volume)
        {
            // The volume is passed to QuickTime as given, with no range check here.
            Movies.SetMovieVolume(movie, volume);
        }

        /// <summary>
        /// Gets the current volume.
        /// </summary>
        /// <returns></returns>
        public short GetVolume()
        {
            return Movies.GetMovieVolume(movie);
        }

        /// <summary>
        /// Gets the current audio levels.
        /// </summary>
        /// <returns></returns>
        public float[] GetAudioLevels()
        {
            // Metering for the device mix is turned on at each call, before the levels are read.
            Movies.SetMovieAudioVolumeMeteringEnabled(movie, QTAudioMeter.DeviceMix, 1);

            QTAudioVolumeLevels levelsSzInfo = new QTAudioVolumeLevels();
            // Both level structures are prepared for two channels before the call fills them.
            levelsSzInfo.Channels = 2;

            QTAudioVolumeLevels levels = new QTAudioVolumeLevels();
            levels.Channels = 2;

            Movies.GetMovieAudioVolumeLevels(movie, QTAudioMeter.DeviceMix, ref levelsSzInfo, ref levels);            
            return levelsSzInfo.Levels;
        }

        /// <summary>
        /// Represents the method that will handle the ImportProgressChanged event.
        /// </summary>
        public delegate void ImportProgressChangedEventHandler(double percent);

    }
}
