/*
 * Runs a batch of capture tests, one per supported mix of container, video and audio.
 * CreateTestSet builds the testSet queue and starts the first test. StartTest takes the front
 * item, reconfigures presentation and engine, and parks a clip in pendingClip; it then either asks
 * the device's signal generator over HTTP to change format (capture starts when
 * OnGeneratorResponse sees OK) or starts capture at once. engine_FrameReceived adds the parked
 * clip on the first video frame, errors or writer close stop the engine, and OnEngineStateChanged
 * starts the next test from the Idle that follows while testRunning is set. New engine clips are
 * mirrored as ClipBase models in the document and ClipDictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

namespace Obratia.Soa.Application.Pipeline.Model
{
    using System.IO;
    using System.Net;
    using System.Xml;
    using System.Xml.Linq;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Media;
    using Obratia.Soa.Pipeline;
    using Obratia.Soa.Vocabulary;
    using Media = Obratia.Soa.Media;
    using Pipeline = Obratia.Soa.Pipeline;
    using Container = Obratia.Soa.Pipeline.Container;

    public class TestSetDocumentModel
        : DocumentModel<TestSetDocument>,
          IDisposable
    {
        #region Fields
        /// <summary>
        /// One queued test: the container plus the video and audio presentations to apply before
        /// capture. The fields are set only in the constructor.
        /// </summary>
        private class TestSetItem
        {
            private Container container;
            private Pipeline.QuickTimePresentation.Video video;
            private Pipeline.QuickTimePresentation.Audio audio;

            public TestSetItem(Container container, Pipeline.QuickTimePresentation.Video video, Pipeline.QuickTimePresentation.Audio audio)
            {
                this.container = container;
                this.video = video;
                this.audio = audio;
            }

            public Container Container { get { return container; } }
            public Pipeline.QuickTimePresentation.Video Video { get { return video; } }
            public Pipeline.QuickTimePresentation.Audio Audio { get { return audio; } }

        }

        /// <summary>
        /// Queue of tests, in order. CreateTestSet fills it, StartTest takes items from the front,
        /// and StopTest empties it.
        /// </summary>
        private List<TestSetItem> testSet = new List<TestSetItem>();
        /// <summary>
        /// Clip built by StartTest that waits for the first video frame of its capture. It is set
        /// back to null once the clip is added, or when the test is stopped.
        /// </summary>
        private Pipeline.Clip pendingClip;
        /// <summary>
        /// Set by StartTest once the engine is initialised, and cleared by the first qualifying
        /// Idle. While it is false, Idle events start nothing.
        /// </summary>
        private bool testRunning;
        #endregion Fields


        #region Constructors

        /// <summary>
        /// The document passed to the base is null here. Both constructors subscribe to the
        /// engine's clip collection, and Dispose removes that handler.
        /// </summary>
        public TestSetDocumentModel(MainModel mainModel) : base(null, new TriggerEngine(), mainModel)
        {
            CaptureEngine.AddClipsCollectionChangedHandler(Clips_CollectionChanged);
        }

        public TestSetDocumentModel(TestSetDocument document, MainModel mainModel)
            : base(document, new TriggerEngine(), mainModel)
        {
            CaptureEngine.AddClipsCollectionChangedHandler(Clips_CollectionChanged);
        }
        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Only Add actions are handled. Each new engine clip gets a ClipBase with its start, end
        /// and name. Its labels are clones of the document defaults, so edits to a clip's labels do
        /// not reach the defaults.
        /// </summary>
        private void Clips_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Pipeline.Clip clip in e.NewItems)
                {
                    Vocabulary.ClipBase clipModel = new Vocabulary.ClipBase{
                        Start = new Field<Media.TimeCode>(clip.Start),
                        End = new Field<Media.TimeCode>(clip.End),
                        Title = clip.Name,
                        Labels = Document.DefaultLabels.Select(l => l.Clone() as Label).ToList()
                    };


                    // The metadata is filled from the model before the model is queued to the
                    // document, so both describe the same clip.
                    clip.Metadata = new Metadata();
                    PopulateMetadataFromClipBase(clip.Metadata, clipModel);

                    // BeginInvoke returns before the model is added on the UI thread, so the
                    // dictionary entry below can exist before the clip shows in Document.Clips.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() => Document.Clips.Add(clipModel)));

                    // Keep this dictionary up to date
                    ClipDictionary.Add(clip.Identifier, clipModel);
                }
            }
        }
        #endregion Event Handlers

        #region Event Triggers

        protected override void OnEngineSessionEvent(Object sender, Pipeline.EngineEventArgs e)
        {
            // The base handling runs first, and the stop follows it.
            base.OnEngineSessionEvent(sender, e);
            // Any engine or clip error, and the writer closing, stops the engine, and that stop
            // leads back to Idle and on to the next test.
            if (e is Pipeline.EngineErrorEventArgs || e is Pipeline.ClipErrorEventArgs || e is Pipeline.WriterCloseEventArgs)
            {
                CaptureEngine.Stop();
            }
        }

        /// <summary>
        /// The item's clip joins the engine on the first video frame its capture receives and
        /// starts at that frame's time code, so it takes its Frames frames from when its test
        /// starts, whatever time code the device runs at.
        /// </summary>
        protected override void engine_FrameReceived(Obratia.Soa.Net.RtpFrame frame)
        {
            // The field is read once into a local, so the null check and the use see the same
            // clip. Audio frames pass through without touching the pending clip.
            Pipeline.Clip clip = pendingClip;
            if (clip != null && frame is Obratia.Soa.Net.RtpVideoFrame)
            {
                // The field is cleared before Add, so a later video frame cannot add the same clip
                // again.
                pendingClip = null;
                clip.Start = frame.TimeCode;
                // For example, at 25 fps with a Duration of 250 frames, a first frame at
                // 10:00:00:00 gives an End of 10:00:10:00.
                clip.End = frame.TimeCode + clip.Duration;
                CaptureEngine.Add(clip);
            }
            // Every frame reaches the base handler, whether or not it started the clip.
            base.engine_FrameReceived(frame);
        }

        /// <summary>
        /// Starts the next pending test once the engine is ready: the engine raises Idle at every
        /// start and stop as well, so only the first Idle with no operation after a test's start
        /// (its capture thread ending, or the stop after it) counts.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnEngineStateChanged(object sender, Pipeline.EngineEventArgs e)
        {
            if (testRunning && e.State == Pipeline.EngineState.Idle && e.Operation == Pipeline.EngineOperation.None)
            {
                // The flag is cleared before dispatching, so a further Idle cannot queue a second
                // StartTest.
                testRunning = false;
                // The 5 second sleep runs on the dispatcher thread, so that thread is blocked for
                // the pause before the next test starts.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() => { Thread.Sleep(5000); StartTest(); }));
            }

            // The base sees the state change after the next test has been queued.
            base.OnEngineStateChanged(sender, e);
        }
        #endregion Event Triggers

        #region Methods

        public void StopTest()
        {
            // The queue is cleared before stopping so that the Idle state the stop brings finds
            // no test left to start.
            testSet.Clear();
            // Clearing the pending clip keeps a video frame that arrives before the stop from
            // adding this test's clip.
            pendingClip = null;
            CaptureEngine.Stop();
        }
        private Boolean StartTest()
        {
            // An empty queue ends the run: nothing is configured and testRunning stays false.
            if (testSet.Count == 0)
			{
				return false;
			}

            // The front item is taken and removed, and the later items move up one place.
            TestSetItem test = testSet.ElementAt(0);
            testSet.RemoveAt(0);
            // The container is applied first, and its Path is then set to the document's folder.
            UpdateContainer(test.Container);
            test.Container.Path = Document.Path;
            // A video entry whose format is None keeps the current video settings. Likewise, an
            // audio entry with a sample rate of 0 or less keeps the current audio settings.
            if (test.Video.Format != VideoFormat.None)
            {
                UpdateVideo(test.Video.Format, test.Video.VerticalResolution, test.Video.HorizontalResolution, test.Video.FrameRate);
            }
            if (test.Audio.SampleRate > 0)
            {
                UpdateAudio(test.Audio.Format, test.Audio.Channels, test.Audio.SampleRate);
            }
            
            // Ensure that our Engine is valid.
            InitializeEngine();
            // Set only after InitializeEngine. From here on, the next Idle with no operation moves
            // on to the following test.
            testRunning = true;

            // Create the clips for this session; engine_FrameReceived sets its start and adds it.
            Pipeline.Clip clip = new Pipeline.Clip(CaptureEngine, new TimeCode(Presentation.FrameRate, false), Document.Frames)
            {
                Name = TestClipName,
                Path = System.IO.Path.Combine(Document.Path, TestClipName),
                Metadata = new Metadata(),
            };
            // The clip is named TestClipName and placed in the document folder; its start time
            // code is a placeholder that the first frame replaces. The container's Extensions
            // string is appended after a dot only when it is not null.
            if (Document.Container.Extensions != null)
            {
                clip.Path += "." + Document.Container.Extensions;
            }

            // The engine's clip list is emptied before the new clip is parked, so this test's clip
            // will be the only one added.
            CaptureEngine.Clear();
            pendingClip = clip;
            if (Document.UseSigGen)
            {
                String code = "";
                // The code is picked from the vertical resolution and frame rate. Each rate test
                // takes the first branch that fits: for p720, 29.97 passes the 25 test and
                // matches the "less than 30" branch. Rates or resolutions not listed leave the
                // code empty, and the request is sent anyway.
                switch (Presentation.VerticalResolution)
                {
                    case Pipeline.VerticalResolution.i480:
                    case Pipeline.VerticalResolution.i486:
                    case Pipeline.VerticalResolution.i576:
                        // The engines keep an SD frame's width apart from its lines: 720 wide
                        // takes the second code.
                        code = Presentation.HorizontalResolution == Pipeline.HorizontalResolution.C720 || Presentation.HorizontalResolution == Pipeline.HorizontalResolution.A720 ? "df01" : "df00";
                        break;
                    case Pipeline.VerticalResolution.i1080:
                        // For example, i1080 at 29.97 fails the 25 test and matches "less than
                        // 30"; i1080 at 50 matches no branch and leaves the code empty.
                        if (Presentation.FrameRate == 25.0)
                        {
                            code = "df12";
                        }
                        else if (Presentation.FrameRate < 30.0)
                        {
                            code = "df13";
                        }
                        else if (Presentation.FrameRate == 30.0)
                        {
                            code = "df14";
                        }
                        break;
                    case Pipeline.VerticalResolution.p1080:
                        // A p1080 rate below 24, such as 23.976, takes this first branch before
                        // the exact 24 test.
                        if (Presentation.FrameRate < 24.0)
                        {
                            code = "df15";
                        }
                        else if (Presentation.FrameRate == 24.0)
                        {
                            code = "df16";
                        }
                        else if (Presentation.FrameRate == 25.0)
                        {
                            code = "df17";
                        }
                        else if (Presentation.FrameRate < 30.0)
                        {
                            code = "df18";
                        }
                        else if (Presentation.FrameRate == 30.0)
                        {
                            code = "df19";
                        }
                        break;
                    case Pipeline.VerticalResolution.p720:
                        if (Presentation.FrameRate < 24.0)
                        {
                            code = "df02";
                        }
                        else if (Presentation.FrameRate == 24.0)
                        {
                            code = "df03";
                        }
                        else if (Presentation.FrameRate == 25.0)
                        {
                            code = "df04";
                        }
                        else if (Presentation.FrameRate < 30.0)
                        {
                            code = "df05";
                        }
                        else if (Presentation.FrameRate == 30.0)
                        {
                            code = "df06";
                        }
                        else if (Presentation.FrameRate == 50.0)
                        {
                            code = "df07";
                        }
                        else if (Presentation.FrameRate < 60.0)
                        {
                            // A p720 rate of 59.94 fails the 50 test and takes this branch.
                            code = "df08";
                        }
                        else if (Presentation.FrameRate == 60.0)
                        {
                            code = "df09";
                        }
                        break;
                    default:
                        break;
                }
                // The request goes to the presentation's Host with the chosen code in the query.
                // The response is awaited asynchronously, so StartTest returns true before capture
                // begins.
                String path = "http://" + Presentation.Host + "/command.cgi?generator=" + code;
                HttpWebRequest request = HttpWebRequest.Create(path) as HttpWebRequest;
                request.Method = "GET";
                request.ContentType = "text/xml";
 
                // Start call back and get going...
                request.BeginGetResponse(OnGeneratorResponse, request);
            }
            else
            {
                CaptureEngine.StartCapture();
            }
            return true;
        }

        private void OnGeneratorResponse(IAsyncResult asyncResult)
        {
            // This runs as the callback of BeginGetResponse, away from the thread that called
            // StartTest.
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            try
            {
                HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                XmlTextReader stream = new XmlTextReader(response.GetResponseStream());
                // DTD processing is prohibited and no resolver is set, so the response is read as
                // plain XML without outside references.
                stream.DtdProcessing = DtdProcessing.Prohibit;
                stream.XmlResolver = null;
                XDocument doc = XDocument.Load(stream);
                // Element returns null when the root is not named pipeline; reading Value then
                // throws and the catch below handles it.
                XElement element = doc.Element("pipeline");
                if (element.Value == "OK")
                {
                    // After an OK, the callback waits 5 seconds before starting capture.
                    Thread.Sleep(5000);
                    CaptureEngine.StartCapture();
                }
                else
                {
                    // A reply other than OK raises an error and does not start capture.
                    FireErrorOccurred(new Exception("The pipeline cannot change the test generator format"));
                }


            }
            catch (Exception)
            {
                // Any failure here, whether network, parsing or a missing element, is reported as
                // this one error, and capture is not started.
                this.FireErrorOccurred(new Exception("This pipeline cannot be used to generate test sets"));
                return;
            }
        }
        #endregion Events

        #region Properties

        public String TestClipName
        {
            get
            {
                // Each part is joined through its string form, with double underscores between
                // container, video and audio. For example, a MOV container starts the name with
                // "MOV__".
                return this.ContainerName + "__" + Presentation.VideoFormat + "_" + Presentation.HorizontalResolution + "_" + Presentation.VerticalResolution + "_" + Presentation.FrameRate + "__" + Presentation.AudioFormat + "_" + Presentation.Channels + "_" + Presentation.SampleRate;
            }
        }

        public String ContainerName
        {
            get
            {
                // The type tests run in order and the first match wins, so a type deriving from an
                // earlier one gets the earlier name. Containers of none of these types get
                // "Unknown".
                if (this.Container is TifoContainer)
                {
                    return "TIFO";
                }
                else if (this.Container is MxfGenericContainer)
                {
                    return "Op1a";
                }
                else if (this.Container is MxfAtomContainer)
                {
                    return "OpAtom";
                }
                else if (this.Container is MovContainer)
                {
                    return "MOV";
                }
                else if (this.Container is MxfAvidContainer)
                {
                    return "AvidMXF";
                }
                else if (this.Container is EssenceContainer)
                {
                    return "Essence";
                }
                else if (this.Container is SV3Container)
                {
                    return "SV3";
                }
                return "Unknown";
            }
        }
        #endregion Properties

        public void CreateTestSet()
        {
            // The service is found by the document's service name; its Presentation and Format
            // strings decide which video categories apply.
            Pipeline.PipelineService service = MainModel.PipelineServiceBrowser.Pipelines.Where(p => p.Name == Document.Service.Name).FirstOrDefault();
            // Any queue left from an earlier run is dropped.
            testSet.Clear();

            IEnumerable<Container> containers;
            IEnumerable<Pipeline.QuickTimePresentation.Video> videos;
            IEnumerable<Pipeline.QuickTimePresentation.Audio> audios;

            // With iteration off, a dimension holds a single entry: the current container, or a
            // default video or audio entry.
            if (Document.IterateContainers)
            {
                containers = Containers;
            }
            else
            {
                containers = new List<Container> { Container };
            }

            if (Document.IterateVideo)
            {
                videos = Pipeline.QuickTimePresentation.VideoFormats.SelectMany(i => i);
            }
            else
            {
                videos = new List<Pipeline.QuickTimePresentation.Video> { default(Pipeline.QuickTimePresentation.Video) };
            }

            // The full audio list is used only when audio is the only dimension iterated. Combined
            // with video or container iteration, only 2-channel entries are used, which keeps the
            // product smaller.
            if (Document.IterateAudio && !Document.IterateVideo && !Document.IterateContainers)
            {
                audios = Pipeline.QuickTimePresentation.AudioFormats.SelectMany(i => i);
            }
            else if (Document.IterateAudio)
            {
                audios = Pipeline.QuickTimePresentation.AudioFormats.SelectMany(i => i).Where(i => i.Channels == 2);

            }
            else
            {
                audios = new List<Pipeline.QuickTimePresentation.Audio> { default(Pipeline.QuickTimePresentation.Audio) };
            }

            // Parse the provisioning
            string[] av = null;
            if (service.Presentation != null)
            {
                // The provisioning string is split on commas, and only its first field is read.
                av = service.Presentation.Split(',');
            }
            // Both format letters enable the PAL branches below.
            bool isPAL = (service.Format == "N" || service.Format == "P");
            foreach (Container container in containers)
            {
                foreach (Pipeline.QuickTimePresentation.Video video in videos)
                {
                    

                    // A video entry starts as a match when the signal generator is used or its
                    // format is None; category tests below can only add matches until the PAL rate
                    // check.
                    bool match = Document.UseSigGen || video.Format == VideoFormat.None;
                    int vid = 0;
                    if (av != null)
                    {
                        // The first field is parsed as hex. A failed parse, or a missing
                        // provisioning string, leaves vid at 0, so none of the flag tests below
                        // pass.
                        int.TryParse(av[0], System.Globalization.NumberStyles.AllowHexSpecifier, null, out vid);
                    }

                    // For example, "80000800" parses to a negative int with the top bit set. The
                    // mask test still passes, and on a non-PAL service the PSF category also
                    // matches.
                    if ((vid & 0x80000000) > 0)
                    {
                        if (isPAL)
                        {
                            match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.PAL;
                        }
                        else
                        {
                            match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory._720NTSC;
                            match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.BTA;

                            if ((vid & 0x00000800) > 0 ) // PSF
                            {
                                match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.PSF;
                            }
                        }

                        
                    }

                    // PAL HD formats
                    if (isPAL)
                    {
                        match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.HDi;
                        match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory._720PAL;
                        match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory._1080PAL;

                        if ((vid & 0x00004000) > 0 ) // PSF
                        {
                            match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.PSFPAL;
                        }
                    }

                    // NTSC is always supported
                    match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.NTSC;
                    match |= video.Category == Pipeline.QuickTimePresentation.VideoCategory.FilmNTSC;
                    
                    // PAL formats - but not 60i/60p
                    if (isPAL && !Document.UseSigGen)
                    {
                        // The engines give the rate apart from the resolution: 60i is 1080 lines
                        // at 29.97 or 30 frames, 60p is 720 lines at 59.94 or 60.
                        if ((video.VerticalResolution == Pipeline.VerticalResolution.i1080 && video.FrameRate > 25.0) ||
                            (video.VerticalResolution == Pipeline.VerticalResolution.p720 && video.FrameRate > 50.0))
                        {
                            // This clears the match even if it was set by a category or by a None
                            // format.
                            match = false;
                        }
                    }

                    if (match == true)
                    {
                        // Without the signal generator, a video entry other than None must also
                        // have the service's frame rate.
                        if ((Document.UseSigGen || video.Format == VideoFormat.None || service.FrameRate == video.FrameRate))
                        {
                           
                            foreach (Pipeline.QuickTimePresentation.Audio audio in audios)
                            {
                                bool videoOk;
                                if (Document.IterateVideo)
                                {
                                    // Iterated entries are checked against the container.
                                    // Otherwise the current presentation is checked, which gives
                                    // the same answer for every entry.
                                    videoOk = container.SupportsVideo(video.Format, video.HorizontalResolution, video.VerticalResolution, video.FrameRate);
                                }
                                else
                                {
                                    videoOk = container.SupportsVideo(Presentation.VideoFormat, Presentation.HorizontalResolution, Presentation.VerticalResolution, Presentation.FrameRate);
                                }

                                bool audioOk;
                                if (Document.IterateAudio)
                                {
                                    // Audio follows the same rule: the entry itself when
                                    // iterating, the current presentation otherwise.
                                    audioOk = container.SupportsAudio(audio.Format, audio.Channels, audio.SampleRate);
                                }
                                else
                                {
                                    audioOk = container.SupportsAudio(Presentation.AudioFormat, Presentation.Channels, Presentation.SampleRate);
                                }

                                // Only if we support the video and the audio presentations, add to the collection.
                                if (videoOk)
                                { 
                                    // A test is queued only when the container accepts both the
                                    // video and the audio, in the order container, then video,
                                    // then audio.
                                    if(audioOk)
						    	    {
						    		    testSet.Add(new TestSetItem(container, video,audio));
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
            // Only the first item starts here; each later one starts from OnEngineStateChanged
            // once the engine is Idle again.
            StartTest();
        }

        #region IDisposable
        public override void Dispose()
        {
            // The clip handler is removed before the base is disposed, so new engine clips are no
            // longer mirrored into the document.
            CaptureEngine.RemoveClipsCollectionChangedHandler(Clips_CollectionChanged);
            base.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }

}
