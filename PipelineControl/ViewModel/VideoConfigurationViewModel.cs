/*
 * A view model that drives four chained video pickers: category, vertical resolution, frame rate
 * and quality. Each picker is a collection view of hinted items, and changing the current item of
 * one rebuilds the next from the same group in QuickTimePresentation.VideoFormats. Choosing a
 * quality writes the matching format back through DocumentModel.UpdateVideo. Hints come from the
 * document's pipeline service and container, and they are recomputed when the container type or
 * the service format changes. The view model subscribes to document, clip, service and view
 * events, and Dispose removes every one of these handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Pipeline;

using Obratia.Soa.Pipeline;
using Obratia.Soa.Media;
using VideoCategory = Obratia.Soa.Pipeline.QuickTimePresentation.VideoCategory;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class VideoConfigurationViewModel : BaseViewModel, IDisposable
    {
        private DocumentModel documentModel;
        /// <summary>
        /// The categories listed in the picker, in display order, when IsSecretRevealed is false.
        /// </summary>
        private VideoCategory[] categoryArray = { VideoCategory.HD, VideoCategory.HDV, VideoCategory.DV25, VideoCategory.DV50, VideoCategory.DVCPRO, VideoCategory.XDCAMIMX, VideoCategory.HDCAM, VideoCategory.Uncompressed, VideoCategory.None };
        /// <summary>
        /// The longer category list used when IsSecretRevealed is true; it adds XDCAMHD, HDCAMSR
        /// and MPEG2Main.
        /// </summary>
        private VideoCategory[] secretCategoryArray = { VideoCategory.HD, VideoCategory.HDV, VideoCategory.DV25, VideoCategory.DV50, VideoCategory.DVCPRO, VideoCategory.XDCAMIMX, VideoCategory.HDCAM, VideoCategory.XDCAMHD, VideoCategory.Uncompressed, VideoCategory.None, VideoCategory.HDCAMSR, VideoCategory.MPEG2Main};
        /// <summary>
        /// The head of the picker chain; its CurrentChanged handler rebuilds verticalResolutions.
        /// </summary>
        private DisposableCollectionView<HintedItemViewModel<VideoCategory>> categories;
        private DisposableCollectionView<HintedItemViewModel<string>> verticalResolutions;
        private DisposableCollectionView<HintedItemViewModel<string>> frameRates;
        private DisposableCollectionView<HintedItemViewModel<string>> qualitySettings;

        /// <summary>
        /// The hint lists are rebuilt by InitializeHintCollections, and any item found in them is
        /// shown with Hint set to true.
        /// </summary>
        private List<VerticalResolution> hintedVerticalResolutions = new List<VerticalResolution>();
        private List<Double> hintedFrameRates = new List<Double>();
        private List<VideoCategory> hintedCategories = new List<VideoCategory>();
        private List<VideoFormat> hintedVideoFormats = new List<VideoFormat>();

        private VerticalResolutionConverter verticalResolutionConverter = new VerticalResolutionConverter();
        /// <summary>
        /// Kept so that its PropertyChanged handler can be detached when the hints are rebuilt or
        /// the view model is disposed.
        /// </summary>
        private PipelineService currentPipelineService;

        /// <summary>
        /// Searches every group for an entry whose format, horizontal and vertical resolution and
        /// frame rate all equal the document video's. When none matches, DefaultIfEmpty supplies a
        /// fixed entry, so callers always get a non-null result whose Category and Quality can be
        /// read.
        /// </summary>
        internal static Obratia.Soa.Pipeline.QuickTimePresentation.Video GetVideoFromDocumentVideo(Obratia.Soa.Application.Pipeline.Vocabulary.Video video)
        {
            return (from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats from p in v where p.Format == video.Format && p.HorizontalResolution == video.HorizontalResolution && p.VerticalResolution == video.VerticalResolution && p.FrameRate == video.FrameRate select p).DefaultIfEmpty(new Obratia.Soa.Pipeline.QuickTimePresentation.Video(VideoFormat.MovUncompressedQ16, HorizontalResolution.Unknown, VerticalResolution.i576, 29.97, 65536, VideoCategory.HD, "Quality 80")).FirstOrDefault();
        }

        public IEnumerable Categories
        {
            get { return categories; }
        }

        public IEnumerable VerticalResolutions
        {
            get { return verticalResolutions; }
        }

        public IEnumerable FrameRates
        {
            get { return frameRates; }
        }

        public IEnumerable QualitySettings
        {
            get { return qualitySettings; }
        }

        /// <summary>
        /// The hints are built before the category view because each category item's Hint flag
        /// reads hintedCategories.
        /// </summary>
        public VideoConfigurationViewModel(DocumentModel documentModel)
        {

            this.documentModel = documentModel;

            this.documentModel.PropertyChanged += OnDocumentModelPropertyChanged;
            this.documentModel.Document.Clips.CollectionChanged += OnDocumentModelClipsChanged;

            InitializeHintCollections();
            InitializeCategoriesCollectionView();
        }

        /// <summary>
        /// Runs Dispose when the object is collected without an explicit Dispose, so the event
        /// subscriptions are still removed.
        /// </summary>
        ~VideoConfigurationViewModel()
        {
            Dispose();
        }

        public DocumentModel DocumentModel
        {
            get { return documentModel; }
        }

        /// <summary>
        /// False while a preview is requested or when the document is a print or controlled-playout
        /// document.
        /// </summary>
        public Boolean EnableVideoConfiguration
        {
            get
            {
                var notPreviewRequested = DocumentModel.PreviewRequested == false;
                var printOrCpoDoc = (DocumentModel.Document is PrintDocument) || (DocumentModel.Document is ControlledPlayoutDocument);

                return notPreviewRequested && !printOrCpoDoc;
            }
        }


        /// <summary>
        /// Rebuilds the four hint lists from the current pipeline service, then narrows them to
        /// what the document's container supports. With no service, every supported value is
        /// hinted.
        /// </summary>
        private void InitializeHintCollections()
        {
            hintedVerticalResolutions.Clear();
            hintedFrameRates.Clear();
            hintedCategories.Clear();

            // Starts from every distinct format across all groups. The switch and the bit tests
            // below only remove formats from this list.
            hintedVideoFormats = Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats.SelectMany(v => v.Select(v2 => v2.Format)).Distinct().ToList();
            hintedVideoFormats.Remove(VideoFormat.PdfLetterPortrait);

            // Detaches from the previous service before a new one may be looked up, so that
            // handler is not attached twice.
            if(null != currentPipelineService)
                currentPipelineService.PropertyChanged -= pipelineService_PropertyChanged;

            // Matches the document's service by name in the browser; FirstOrDefault yields null
            // when no pipeline has that name.
            if (null != documentModel.Document.Service)
                currentPipelineService = MainModel.PipelineServiceBrowser.Pipelines.FirstOrDefault(p => p.Name == documentModel.Document.Service.Name);

            if(null != currentPipelineService)
            {
                currentPipelineService.PropertyChanged += pipelineService_PropertyChanged;

                // The two flags set in the switch steer which categories the bit tests below add.
                bool isNtsc = false, isProgressive = false;
                Double frameRate = currentPipelineService.FrameRate;

                // 576i is hinted for every service. The switch adds only the
                // service-format-specific resolutions.
                hintedVerticalResolutions.Add(VerticalResolution.i576);

                // Unrecognised format codes add no resolution beyond 576i and leave both flags
                // false.
                switch (currentPipelineService.Format)
                {
                    case "N":
                        hintedVerticalResolutions.Add(VerticalResolution.i480);
                        hintedVerticalResolutions.Add(VerticalResolution.i486);
                        isNtsc = true;
                        break;

                    case "P":
                        hintedVerticalResolutions.Add(VerticalResolution.i576);
                        isNtsc = true;
                        break;

                    case "1i":
                        hintedVerticalResolutions.Add(VerticalResolution.i1080);
                        break;

                    case "1p":
                        hintedVerticalResolutions.Add(VerticalResolution.p1080);
                        isProgressive = true;
                        break;

                    case "7p":
                        hintedVerticalResolutions.Add(VerticalResolution.p720);
                        isProgressive = true;
                        break;

                    default:
                        break;
                }

                // A frame rate of zero is taken to mean the service has none, so no frame rate is
                // hinted.
                if (0 != frameRate)
                    hintedFrameRates.Add(frameRate);

                // Only the first comma-separated field of Presentation is read, as a hexadecimal
                // bit set.
                string[] presentationComponents = null;
                if (null != currentPipelineService.Presentation)
                    presentationComponents = currentPipelineService.Presentation.Split(',');

                if (null != presentationComponents && presentationComponents.Length > 0)
                {
                    try
                    {
                        int attributes = 0;
                        // If parsing fails, attributes stays 0, so no bit test below passes. In
                        // that case only DV25/DV50/XDCAMIMX (when isNtsc is set), HD (when the
                        // service is not progressive) and Uncompressed are hinted.
                        int.TryParse(presentationComponents[0], System.Globalization.NumberStyles.AllowHexSpecifier, null, out attributes);
                        
                        // Worked example: with service format "1i" and Presentation "80004800",
                        // the high bit and 0x800 are set and isNtsc is false. That adds HDV,
                        // DVCPRO and XDCAMHD, then HD because the service is not progressive, then
                        // Uncompressed.
                        if ((attributes & 0x80000000) > 0)
                        {
                            if (isNtsc)
                            {
                                hintedCategories.Add(VideoCategory.None);
                            }
                            else
                            {
                                hintedCategories.Add(VideoCategory.HDV);
                                hintedCategories.Add(VideoCategory.DVCPRO);
                                if ((attributes & 0x00000800) > 0)
                                    hintedCategories.Add(VideoCategory.XDCAMHD);
                            }
                        }

                        // For "N" and "P" services the standard-definition tape categories are
                        // always hinted; HDCAM is hinted only when 0x4000 is set.
                        if (isNtsc)
                        {
                            hintedCategories.Add(VideoCategory.DV25);
                            hintedCategories.Add(VideoCategory.DV50);
                            hintedCategories.Add(VideoCategory.XDCAMIMX);

                            if ((attributes & 0x00004000) > 0)
                                hintedCategories.Add(VideoCategory.HDCAM);

                            // When the high bit is clear, these five formats are dropped from the
                            // quality hints.
                            if ((attributes & 0x80000000) == 0)
                            {
                                hintedVideoFormats.Remove(VideoFormat.WmvQ60Pal);
                                hintedVideoFormats.Remove(VideoFormat.WmvQ70Pal);
                                hintedVideoFormats.Remove(VideoFormat.WmvQ80Pal);
                                hintedVideoFormats.Remove(VideoFormat.Dv25PalAvi);
                                hintedVideoFormats.Remove(VideoFormat.Dv25PalOpendml);
                            }
                        }

                        // Progressive services ("1p", "7p") get no HD hint. Uncompressed is hinted
                        // whenever the presentation field is present.
                        if (!isProgressive)
                            hintedCategories.Add(VideoCategory.HD);

                        hintedCategories.Add(VideoCategory.Uncompressed);
                    }
                    catch (Exception)
                    {
                        // Ignore exceptions here
                    }
                }
            }

            // These four queries are deferred, so SupportsVideo is evaluated when the lists below
            // are built. A null container keeps every entry.
            IEnumerable<VideoCategory> allCategories =
                from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats from x in v
                where documentModel.Container == null ||
                    documentModel.Container.SupportsVideo(x.Format, x.HorizontalResolution, x.VerticalResolution, x.FrameRate)
                select x.Category;

            IEnumerable<VerticalResolution> allVerticalResolutions =
                from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats from x in v
                where documentModel.Container == null ||
                    documentModel.Container.SupportsVideo(x.Format, x.HorizontalResolution, x.VerticalResolution, x.FrameRate)
                select x.VerticalResolution;

            IEnumerable<Double> allFrameRates =
                from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats from x in v
                where documentModel.Container == null ||
                    documentModel.Container.SupportsVideo(x.Format, x.HorizontalResolution, x.VerticalResolution, x.FrameRate)
                select x.FrameRate;

            IEnumerable<VideoFormat> allVideoFormats =
                from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats from x in v
                where documentModel.Container == null ||
                    documentModel.Container.SupportsVideo(x.Format, x.HorizontalResolution, x.VerticalResolution, x.FrameRate)
                select x.Format;

            // Without a service, hints are simply every value that the container supports.
            if (null == currentPipelineService)
            {
                hintedCategories = allCategories.Distinct().ToList();
                hintedVerticalResolutions = allVerticalResolutions.Distinct().ToList();
                hintedFrameRates = allFrameRates.Distinct().ToList();
                hintedVideoFormats = allVideoFormats.Distinct().ToList();
            }
            else
            {
                // With a service, only service-derived hints that the container also supports
                // survive. For example, a 29.97 service rate is dropped if no supported entry has
                // that frame rate.
                hintedCategories = hintedCategories.Intersect(allCategories).Distinct().ToList();
                hintedVerticalResolutions = hintedVerticalResolutions.Intersect(allVerticalResolutions).Distinct().ToList();
                hintedFrameRates = hintedFrameRates.Intersect(allFrameRates).Distinct().ToList();
                hintedVideoFormats = hintedVideoFormats.Intersect(allVideoFormats).Distinct().ToList();
            }
        }

        /// <summary>
        /// A new container type changes what SupportsVideo accepts, so the hints and the category
        /// picker are rebuilt.
        /// </summary>
        private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("ContainerType" == e.PropertyName)
            {
                InitializeHintCollections();
                InitializeCategoriesCollectionView();
            }

            if ("PreviewRequested" == e.PropertyName)
                OnPropertyChanged(new PropertyChangedEventArgs("EnableVideoConfiguration"));
        }

        /// <summary>
        /// Only print and controlled-playout documents raise the notification here; for other
        /// documents the property is refreshed through PreviewRequested.
        /// </summary>
        private void OnDocumentModelClipsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((DocumentModel.Document is PrintDocument) || (DocumentModel.Document is ControlledPlayoutDocument))
                OnPropertyChanged(new PropertyChangedEventArgs("EnableVideoConfiguration"));
        }

        /// <summary>
        /// Rebuilds the category picker and selects the document's current category, or else the
        /// first hinted one, or else the first item.
        /// </summary>
        private void InitializeCategoriesCollectionView()
        {
            // The old view's handler is removed before the field is replaced, so a stale view
            // cannot drive the chain.
            if (null != categories)
                categories.CurrentChanged -= categoriesCollectionView_CurrentChanged;

            IEnumerable<HintedItemViewModel<VideoCategory>> c = from a in categoryArray select new HintedItemViewModel<VideoCategory> { Item = a, Hint = hintedCategories.Contains(a) };

            var theApp = System.Windows.Application.Current as Obratia.Soa.Application.Pipeline.App;
            // Revealed mode swaps in the longer category list with the same hinting.
            if (theApp.MainWindowViewModel.IsSecretRevealed)
                c = from a in secretCategoryArray select new HintedItemViewModel<VideoCategory> { Item = a, Hint = hintedCategories.Contains(a) };

            categories = new DisposableCollectionView<HintedItemViewModel<VideoCategory>>(c);

            // The document video is mapped to a presentation entry so that its category can be
            // preselected. An unmatched video falls back to the default entry's category.
            Obratia.Soa.Pipeline.QuickTimePresentation.Video presentationVideo = GetVideoFromDocumentVideo(documentModel.Document.Video);

            HintedItemViewModel<VideoCategory> current =
                c.FirstOrDefault(v => v.Item.Equals(presentationVideo.Category));

            // When no listed category equals the document's, the first hinted category is chosen
            // instead.
            if(current.Item != presentationVideo.Category)
                current = c.FirstOrDefault(v => v.Hint == true);

            // MoveCurrentToFirst covers the case where no entry is hinted either.
            if(!categories.MoveCurrentTo(current))
                categories.MoveCurrentToFirst();
            
            // The handler is attached only after positioning, so this initial move does not run
            // it.
            categories.CurrentChanged += categoriesCollectionView_CurrentChanged;

            OnPropertyChanged(new PropertyChangedEventArgs("Categories"));
        }

        /// <summary>
        /// Only a change to the service's Format triggers a rebuild; other service properties are
        /// ignored.
        /// </summary>
        private void pipelineService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ("Format" == e.PropertyName)
            {
                InitializeHintCollections();
                InitializeCategoriesCollectionView();
            }
        }

        /// <summary>
        /// Rebuilds the resolution picker from the group of formats belonging to the newly selected
        /// category.
        /// </summary>
        private void categoriesCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (null != verticalResolutions)
                verticalResolutions.CurrentChanged -= verticalResolutionsCollectionView_CurrentChanged;

            IEnumerable<HintedItemViewModel<String>> vr =
                (
                    from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats[(int)categories.CurrentItem.Item]
                    select
                        new HintedItemViewModel<String>
                        {
                            // Resolutions are listed as converter strings. Distinct collapses the
                            // repeats that occur because a group holds one entry per format and
                            // frame rate.
                            Item = verticalResolutionConverter.ConvertToString(v.VerticalResolution),
                            Hint = hintedVerticalResolutions.Contains(v.VerticalResolution)
                        }
                ).Distinct();

            verticalResolutions = new DisposableCollectionView<HintedItemViewModel<string>>(vr);

            // Tries to keep the document's current resolution selected when the new category
            // offers it.
            HintedItemViewModel<string> current = vr.FirstOrDefault(v => v.Item == verticalResolutionConverter.ConvertToString(documentModel.Document.Video.VerticalResolution));

            if (null == current.Item)
            {
                current = vr.FirstOrDefault(v => v.Hint == true);
                // Zeroing the frame rate lets the next picker fall back to a hinted rate, because
                // the document's old rate belonged to the resolution that was just dropped.
                documentModel.Document.Video.FrameRate = 0;
            }

            // If no entry is hinted either, the first resolution is selected.
            if (!verticalResolutions.MoveCurrentTo(current))
                verticalResolutions.MoveCurrentToFirst();

            verticalResolutions.CurrentChanged += verticalResolutionsCollectionView_CurrentChanged;

            OnPropertyChanged(new PropertyChangedEventArgs("VerticalResolutions"));
        }

        /// <summary>
        /// Lists the frame rates that the selected category offers at the selected resolution.
        /// </summary>
        private void verticalResolutionsCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (null != frameRates)
                frameRates.CurrentChanged -= frameRatesCollectionView_CurrentChanged;

            IEnumerable<HintedItemViewModel<String>> fr =
                (
                    from v in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats[(int)categories.CurrentItem.Item]
                    where verticalResolutionConverter.ConvertToString(v.VerticalResolution) == verticalResolutions.CurrentItem.Item
                    select
                        new HintedItemViewModel<String>
                        {
                            // Rates are stored as ToString text, and later steps compare them the
                            // same way. For example, 29.97 is matched as the string "29.97".
                            Item = v.FrameRate.ToString(),
                            Hint = hintedFrameRates.Contains(v.FrameRate)
                        }
                ).Distinct();

            frameRates = new DisposableCollectionView<HintedItemViewModel<string>>(fr);

            // Keeps the document's rate if it is offered; a rate zeroed by the resolution step
            // matches nothing here.
            HintedItemViewModel<string> current = fr.FirstOrDefault(v => v.Item == documentModel.Document.Video.FrameRate.ToString());

            if (null == current.Item)
                current = fr.FirstOrDefault(v => v.Hint == true);

            if (!frameRates.MoveCurrentTo(current))
                frameRates.MoveCurrentToFirst();

            frameRates.CurrentChanged += frameRatesCollectionView_CurrentChanged;

            OnPropertyChanged(new PropertyChangedEventArgs("FrameRates"));
        }


        /// <summary>
        /// Lists the quality names for the selected category, resolution and frame rate. A quality
        /// is hinted when its format survived InitializeHintCollections.
        /// </summary>
        private void frameRatesCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (null != qualitySettings)
                qualitySettings.CurrentChanged -= qualitySettingsCollectionView_CurrentChanged;

            IEnumerable<HintedItemViewModel<String>> qs;
            var theApp = System.Windows.Application.Current as Obratia.Soa.Application.Pipeline.App;
            // Outside revealed mode, PdfLetterPortrait entries are left out of the quality list.
            if (!theApp.MainWindowViewModel.IsSecretRevealed)
            {
                qs =
                    (
                        from v in (from p in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats[(int)categories.CurrentItem.Item] where verticalResolutionConverter.ConvertToString(p.VerticalResolution) == verticalResolutions.CurrentItem.Item && p.FrameRate.ToString() == frameRates.CurrentItem.Item && p.Format != VideoFormat.PdfLetterPortrait select p)
                        select
                            new HintedItemViewModel<String>
                            {
                                Item = v.Quality,
                                Hint = hintedVideoFormats.Contains(v.Format)
                            }
                    ).Distinct();
            }
            else
            {
                qs =
                    (
                        from v in (from p in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats[(int)categories.CurrentItem.Item] where verticalResolutionConverter.ConvertToString(p.VerticalResolution) == verticalResolutions.CurrentItem.Item && p.FrameRate.ToString() == frameRates.CurrentItem.Item select p)
                        select
                            new HintedItemViewModel<String>
                            {
                                Item = v.Quality,
                                Hint = hintedVideoFormats.Contains(v.Format)
                            }
                    ).Distinct();
            }

            qualitySettings = new DisposableCollectionView<HintedItemViewModel<string>>(qs);
            
            // The document's quality is found through its presentation entry; an unmatched video
            // yields the default entry's quality.
            Obratia.Soa.Pipeline.QuickTimePresentation.Video presentationVideo = GetVideoFromDocumentVideo(documentModel.Document.Video);

            HintedItemViewModel<string> current = qs.FirstOrDefault(v => v.Item == presentationVideo.Quality.ToString());

            // Without a matching quality, the first hinted one is chosen, then the first item.
            if (null == current.Item)
                current = qs.FirstOrDefault(v => v.Hint == true);

            if (!qualitySettings.MoveCurrentTo(current))
                qualitySettings.MoveCurrentToFirst();

            qualitySettings.CurrentChanged += qualitySettingsCollectionView_CurrentChanged;

            OnPropertyChanged(new PropertyChangedEventArgs("QualitySettings"));
        }

        /// <summary>
        /// Resolves the four current selections to one presentation entry and pushes its format and
        /// dimensions into the document.
        /// </summary>
        private void qualitySettingsCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            // Category, resolution string, frame-rate string and quality name together select the
            // entry; the first match is used.
            Obratia.Soa.Pipeline.QuickTimePresentation.Video v =
                (
                    from p in Obratia.Soa.Pipeline.QuickTimePresentation.VideoFormats[(int)categories.CurrentItem.Item]
                    where (verticalResolutionConverter.ConvertToString(p.VerticalResolution) == verticalResolutions.CurrentItem.Item) && (p.FrameRate.ToString() == frameRates.CurrentItem.Item) && (p.Quality == qualitySettings.CurrentItem.Item)
                    select p
                ).FirstOrDefault();

            // UpdateVideo takes the vertical resolution before the horizontal one.
            documentModel.UpdateVideo(v.Format, v.VerticalResolution, v.HorizontalResolution, v.FrameRate);
        }

        /// <summary>
        /// Detaches every handler this class attached and disposes the four views. Each view's
        /// handler is removed before the view is disposed.
        /// </summary>
        public void Dispose()
        {
            if (null != currentPipelineService)
                currentPipelineService.PropertyChanged -= pipelineService_PropertyChanged;

            documentModel.PropertyChanged -= OnDocumentModelPropertyChanged;
            documentModel.Document.Clips.CollectionChanged -= OnDocumentModelClipsChanged;

            if (null != categories)
            {
                categories.CurrentChanged -= categoriesCollectionView_CurrentChanged;
                categories.Dispose();
            }

            if (null != verticalResolutions)
            {
                verticalResolutions.CurrentChanged -= verticalResolutionsCollectionView_CurrentChanged;
                verticalResolutions.Dispose();
            }

            if (null != frameRates)
            {
                frameRates.CurrentChanged -= frameRatesCollectionView_CurrentChanged;
                frameRates.Dispose();
            }

            if (null != qualitySettings)
            {
                qualitySettings.CurrentChanged -= qualitySettingsCollectionView_CurrentChanged;
                qualitySettings.Dispose();
            }
            // Stops the finalizer from running Dispose a second time after an explicit call.
            GC.SuppressFinalize(this);
        }
    }
}
