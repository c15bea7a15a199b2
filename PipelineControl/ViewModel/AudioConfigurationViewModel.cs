/*
 * Drives a cascading audio setup for a document: the category choice rebuilds the channel list,
 * the channel choice rebuilds the sample rates, the rate rebuilds the quality settings, and the
 * quality choice writes format, channels and rate to the document and then rebuilds the track
 * layout. Each stage below the category is a collection view over
 * QuickTimePresentation.AudioFormats that preselects the document's current value or falls back to
 * the first entry, then calls the next stage directly. Hint flags on channel and quality options
 * come from the matched pipeline service and the document's container, and are recomputed when the
 * container type or the service format changes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class AudioConfigurationViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Source and sink of the audio settings; its Document.Audio is read to preselect each
        /// stage and written by the quality and layout stages.
        /// </summary>
        private DocumentModel documentModel;

        /// <summary>
        /// Built once in the constructor; every enum value is hinted.
        /// </summary>
        private DisposableCollectionView<HintedItemViewModel<QuickTimePresentation.AudioCategory>> categories;
        /// <summary>
        /// The channel, sample rate, quality and layout views are replaced on every rebuild; each
        /// rebuild first detaches the handler from the previous view.
        /// </summary>
        private DisposableCollectionView<HintedItemViewModel<int>> channels;
        private DisposableCollectionView<HintedItemViewModel<int>> sampleRates;
        private DisposableCollectionView<HintedItemViewModel<string>> qualitySettings;
        private DisposableCollectionView<LayoutItemViewModel> layout;

        /// <summary>
        /// Pipeline whose name matches the document's service, or null; the view model stays
        /// subscribed to its PropertyChanged until the next InitializeHintCollections or Dispose.
        /// </summary>
        private PipelineService currentPipelineService;
        /// <summary>
        /// Channel counts and formats marked as hinted; InitializeHintCollections replaces both
        /// lists, so they are never shared with callers.
        /// </summary>
        private List<int> hintedChannels = new List<int>();
        private List<AudioFormat> hintedFormats = new List<AudioFormat>();

        public AudioConfigurationViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
            // Hints are computed before any view is built, because the channel and quality stages
            // read them.
            this.InitializeHintCollections();

            this.documentModel.PropertyChanged += this.OnDocumentModelPropertyChanged;
            this.documentModel.Document.Clips.CollectionChanged += OnDocumentModelClipsChanged;

            // The query is deferred, so each enumeration creates fresh item instances; whether
            // MoveCurrentTo finds one of them depends on HintedItemViewModel's equality.
            var categories = Enum.GetValues(typeof(QuickTimePresentation.AudioCategory)).OfType<QuickTimePresentation.AudioCategory>().Select(a => new HintedItemViewModel<QuickTimePresentation.AudioCategory> { Item = a, Hint = true, });
            this.categories = new DisposableCollectionView<HintedItemViewModel<QuickTimePresentation.AudioCategory>>(categories);
            try
            {
                // Finds the catalog entry matching the document's format, channels and rate, and
                // takes its category.
                var currentAudio = GetAudioFromDocumentAudio(this.documentModel.Document.Audio).Category;
                var category = categories.FirstOrDefault(v => v.Item.Equals(currentAudio));
                // When no category item matched, falls back to the first hinted item; every
                // category is hinted, so this is the first one.
                if (category.Item != currentAudio)
                {
                    category = categories.FirstOrDefault(v => v.Hint);
                }
                // Any exception during this selection is swallowed and the category view keeps
                // whatever position it had.
                if (!this.categories.MoveCurrentTo(category))
                {
                    this.categories.MoveCurrentToFirst();
                }
            }
            catch (Exception)
            {
            }

            // The handler is attached after the selection, so the constructor does not build the
            // channel, sample rate and quality views; they are built on the first category change
            // or on a ContainerType or Format notification.
            this.categories.CurrentChanged += new EventHandler(categoriesCollectionView_CurrentChanged);
            this.OnPropertyChanged(new PropertyChangedEventArgs("Categories"));
        }

        /// <summary>
        /// Runs Dispose so event subscriptions are removed even when the owner never disposes this
        /// object.
        /// </summary>
        ~AudioConfigurationViewModel()
        {
            this.Dispose();
        }

        public DocumentModel DocumentModel
        {
            get { return this.documentModel; }
        }

        /// <summary>
        /// False while a preview is requested or when the document is a PrintDocument or
        /// ControlledPlayoutDocument.
        /// </summary>
        public bool EnableAudioConfiguration
        {
            get
            {
                var notPreview = !this.DocumentModel.PreviewRequested;
                var notPrint = !((this.DocumentModel.Document is PrintDocument) ||
                                  (this.DocumentModel.Document is ControlledPlayoutDocument));

                return notPreview && notPrint;
            }
        }


        /// <summary>
        /// A container type change alters which audio the container supports, so hints are
        /// recomputed and the whole chain is rebuilt from the current category.
        /// </summary>
        private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ContainerType")
            {
                InitializeHintCollections();
                this.categoriesCollectionView_CurrentChanged(null, null);
            }
            else if (e.PropertyName == "PreviewRequested")
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("EnableAudioConfiguration"));
            }
        }

        /// <summary>
        /// Only raises the notification for print and playout documents; listens to the Clips
        /// collection of the document present at construction.
        /// </summary>
        private void OnDocumentModelClipsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if ((this.DocumentModel.Document is PrintDocument) ||
                 (this.DocumentModel.Document is ControlledPlayoutDocument))
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("EnableAudioConfiguration"));
            }
        }

        /// <summary>
        /// A format change on the matched pipeline changes its presentation flags, so hints and the
        /// chain are rebuilt as on a container change.
        /// </summary>
        private void pipelineService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Format")
            {
                InitializeHintCollections();
                this.categoriesCollectionView_CurrentChanged(null, null);
            }
        }

        /// <summary>
        /// Hinted values are the service's base set plus flag-driven extras, intersected with what
        /// the container supports; without a matched service every container-supported channel
        /// count and format is hinted.
        /// </summary>
        private void InitializeHintCollections()
        {
            this.hintedChannels.Clear();
            this.hintedFormats.Clear();

            // Unsubscribing first keeps at most one subscription when this runs repeatedly.
            if (this.currentPipelineService != null)
            {
                this.currentPipelineService.PropertyChanged -= new PropertyChangedEventHandler(pipelineService_PropertyChanged);
            }

            // When the document has no service the previous currentPipelineService is kept and
            // subscribed again below.
            if (this.documentModel.Document.Service != null)
            {
                this.currentPipelineService =
                    Model.MainModel.PipelineServiceBrowser.Pipelines.FirstOrDefault(p => p.Name == this.documentModel.Document.Service.Name);
            }

            if (this.currentPipelineService != null)
            {
                this.currentPipelineService.PropertyChanged += new PropertyChangedEventHandler(pipelineService_PropertyChanged);

                // Base hints for any matched service: 2, 4 and 8 channels and the Twos format.
                this.hintedChannels.Add(2);
                this.hintedChannels.Add(4);
                this.hintedChannels.Add(8);
                this.hintedFormats.Add(AudioFormat.Twos);
                string[] presentation = null;
                if (currentPipelineService.Presentation != null)
                {
                    // Only the first comma-separated field is used; it is parsed as bit flags.
                    presentation = currentPipelineService.Presentation.Split(new char[] { ',' });
                }

                if (presentation != null && presentation.Length > 0)
                {
                    try
                    {
                        int value = 0;
                        // AllowHexSpecifier alone admits no 0x prefix and no surrounding
                        // whitespace; such a field fails to parse and leaves value at 0, adding
                        // nothing.
                        int.TryParse(presentation[0], System.Globalization.NumberStyles.AllowHexSpecifier, null, out value);
                        // Example: first field "3000" sets bits 0x1000 and 0x2000, giving channels
                        // 2, 4, 8, 16, 16 and formats Twos, In24, In24LittleEndian; the duplicate
                        // 16 collapses in the Intersect below.
                        if ((value & 0x1000) > 0)
                        {
                            this.hintedChannels.Add(16);
                            this.hintedFormats.Add(AudioFormat.In24);
                        }
                        if ((value & 0x400) > 0)
                        {
                            this.hintedFormats.Add(AudioFormat.Sowt);
                        }
                        if ((value & 0x2000) > 0)
                        {
                            this.hintedChannels.Add(16);
                            this.hintedFormats.Add(AudioFormat.In24LittleEndian);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // Flattens all categories and keeps entries the container supports; a null container
            // accepts everything.
            var audios = QuickTimePresentation.AudioFormats.SelectMany(x => x.Where(a => this.documentModel.Container == null ||
                                                                       this.documentModel.Container.SupportsAudio(a.Format, a.Channels, a.SampleRate)));

            var allChannels = audios.Select(a => a.Channels).Distinct();
            var allFormats = audios.Select(a => a.Format).Distinct();

            // Without a service, the lists built above are still empty, so they are replaced
            // outright.
            if (this.currentPipelineService == null)
            {
                this.hintedChannels = allChannels.ToList();
                this.hintedFormats = allFormats.ToList();
                return;
            }

            // Intersect yields distinct values of the first list in order, so flag-driven
            // duplicates disappear and unsupported values drop out.
            this.hintedChannels = this.hintedChannels.Intersect(allChannels).ToList();
            this.hintedFormats = this.hintedFormats.Intersect(allFormats).ToList();
        }

        /// <summary>
        /// Searches every category for the first entry with the same format, channel count and
        /// sample rate; returns the default value when none matches.
        /// </summary>
        internal static QuickTimePresentation.Audio GetAudioFromDocumentAudio(Audio audio)
        {
            return QuickTimePresentation.AudioFormats.SelectMany(v => v.Where(p => p.Format == audio.Format &&
                                                                 p.Channels == audio.Channels &&
                                                                 p.SampleRate == audio.SampleRate)).FirstOrDefault();
        }

        public IEnumerable Categories
        {
            get { return this.categories; }
        }

        public IEnumerable Channels
        {
            get { return this.channels; }
        }

        public IEnumerable SampleRates
        {
            get { return this.sampleRates; }
        }

        public IEnumerable QualitySettings
        {
            get { return this.qualitySettings; }
        }

        public IEnumerable Layout
        {
            get { return this.layout; }
        }

        /// <summary>
        /// The catalog is indexed by the category enum cast to int, so AudioFormats must be ordered
        /// like the enum values.
        /// </summary>
        private void categoriesCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (this.channels != null)
            {
                this.channels.CurrentChanged -= new EventHandler(channelsCollectionView_CurrentChanged);
            }

            // One item per channel count in the category, hinted when InitializeHintCollections
            // listed that count.
            var channels =
                QuickTimePresentation.AudioFormats[(int)this.categories.CurrentItem.Item].
                Select(v => new HintedItemViewModel<int>
                {
                    Item = v.Channels,
                    Hint = this.hintedChannels.Contains(v.Channels),
                    Units = "ch"
                }).Distinct();

            this.channels = new DisposableCollectionView<HintedItemViewModel<int>>(channels);
            // Preselects the document's current channel count, which is still the old value
            // because the document is only updated at the quality stage.
            var currentChannel = channels.FirstOrDefault(v => v.Item == this.documentModel.Document.Audio.Channels);
            if (!this.channels.MoveCurrentTo(currentChannel))
            {
                this.channels.MoveCurrentToFirst();
            }
            // Attached after the initial selection, so the sample rates and quality for this
            // selection are rebuilt explicitly below.
            this.channels.CurrentChanged += new EventHandler(channelsCollectionView_CurrentChanged);
            this.OnPropertyChanged(new PropertyChangedEventArgs("Channels"));
            this.channelsCollectionView_CurrentChanged(null, null);
        }

        /// <summary>
        /// Writes the chosen layout's tracks to the document and sets Selected so that only the
        /// current item is true.
        /// </summary>
        private void layout_CurrentChanged(object sender, EventArgs e)
        {
            documentModel.Document.Audio.AudioTracks = this.layout.CurrentItem.AudioTracks;

            foreach (LayoutItemViewModel item in this.layout)
            {
                item.Selected = (item == this.layout.CurrentItem);
            }
        }

        /// <summary>
        /// Offers one layout per track count, preselects the one matching the document's existing
        /// tracks, and writes it back to the document.
        /// </summary>
        private void UpdateLayout()
        {
            // remove event handler
            if (this.layout != null)
            {
                this.layout.CurrentChanged -= new EventHandler(layout_CurrentChanged);
            }

            List<LayoutItemViewModel> layout = new List<LayoutItemViewModel>();
            // The view wraps the list before the items are added below.
            this.layout = new DisposableCollectionView<LayoutItemViewModel>(layout);

            // A single list instance is shared by every existing track and every layout item: the
            // document's current format plus DolbyE.
            List<AudioFormat> allowedFormats = new List<AudioFormat>();
            allowedFormats.Add(documentModel.Document.Audio.Format);
            allowedFormats.Add(AudioFormat.DolbyE);

            if (documentModel.Document.Audio.AudioTracks != null)
            {
                foreach (var at in documentModel.Document.Audio.AudioTracks)
                {
                    at.ValidAudioFormats = allowedFormats;
                }
            }

            // Example: 8 channels gives three items with second arguments 1, 2 and 8; with 2
            // channels only the first two exist.
            layout.Add(new LayoutItemViewModel(documentModel.Document.Audio.Channels, 1, allowedFormats));
            layout.Add(new LayoutItemViewModel(documentModel.Document.Audio.Channels, 2, allowedFormats));
            if (documentModel.Document.Audio.Channels > 2)
            {
                layout.Add(new LayoutItemViewModel(documentModel.Document.Audio.Channels, documentModel.Document.Audio.Channels, allowedFormats));
            }


            // set selected
            int index = 0;
            // The first track's channel count picks the item: 1 gives position 0, 2 gives position
            // 1, and more than 2 gives the last item.
            if (documentModel.Document.Audio.AudioTracks != null && documentModel.Document.Audio.AudioTracks.Count > 0)
            {
                var tmpIndex = documentModel.Document.Audio.AudioTracks[0].Channels.Count();
                if (tmpIndex <= 2)
                {
                    // first or second channel selection
                    index = tmpIndex - 1;
                }
                else
                {
                    // multi channel selection
                    index = layout.Count - 1;
                }
            }

            foreach (var item in layout)
            {
                // Hinted when there is no container or the container accepts the item's tracks,
                // each as its format and channel count.
                item.Hint =
                  this.documentModel.Container == null ||
                  this.documentModel.Container.SupportsAudioTracks(item.AudioTracks.Select(a => new Obratia.Soa.Pipeline.Presentation.AudioTrack(a.AudioFormat, a.Channels.Count())).ToList());
            }

            this.layout.MoveCurrentToPosition(index);
            // Done before the handler is attached, so the initial choice is written here rather
            // than through layout_CurrentChanged.
            documentModel.Document.Audio.AudioTracks = this.layout.CurrentItem.AudioTracks;
            this.layout.CurrentChanged += new EventHandler(layout_CurrentChanged);
            this.OnPropertyChanged(new PropertyChangedEventArgs("Layout"));
        }

        /// <summary>
        /// Lists the sample rates of the chosen category and channel count; every rate is hinted.
        /// </summary>
        private void channelsCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (this.sampleRates != null)
            {
                this.sampleRates.CurrentChanged -= new EventHandler(sampleRatesCollectionView_CurrentChanged);
            }

            var sampleRates =
                QuickTimePresentation.AudioFormats[(int)this.categories.CurrentItem.Item].
                    Where(p => p.Channels == this.channels.CurrentItem.Item).
                    Select(v => new HintedItemViewModel<int>
                    {
                        Item = v.SampleRate,
                        Hint = true,
                        Units = "Hz"
                    }).Distinct();

            // currentChannel holds the preselected sample rate item, matched against the
            // document's current rate.
            this.sampleRates = new DisposableCollectionView<HintedItemViewModel<int>>(sampleRates);
            var currentChannel = sampleRates.FirstOrDefault(v => v.Item == this.documentModel.Document.Audio.SampleRate);
            if (!this.sampleRates.MoveCurrentTo(currentChannel))
            {
                this.sampleRates.MoveCurrentToFirst();
            }
            this.sampleRates.CurrentChanged += new EventHandler(sampleRatesCollectionView_CurrentChanged);
            this.OnPropertyChanged(new PropertyChangedEventArgs("SampleRates"));
            this.sampleRatesCollectionView_CurrentChanged(null, null);
        }

        /// <summary>
        /// Lists the quality labels for the chosen category, channel count and rate, hinted when
        /// their format is in hintedFormats.
        /// </summary>
        private void sampleRatesCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            if (this.qualitySettings != null)
            {
                this.qualitySettings.CurrentChanged -= new EventHandler(qualitySettingsCollectionView_CurrentChanged);
            }

            var qualitySettings =
                QuickTimePresentation.AudioFormats[(int)this.categories.CurrentItem.Item].
                    Where(p => p.Channels == this.channels.CurrentItem.Item && p.SampleRate == this.sampleRates.CurrentItem.Item).
                    Select(v => new HintedItemViewModel<string>
                    {
                        Item = v.Quality,
                        Hint = this.hintedFormats.Contains(v.Format),
                    }).Distinct();

            this.qualitySettings = new DisposableCollectionView<HintedItemViewModel<string>>(qualitySettings);

            // trying to find the item which is currently chosen
            var audio = GetAudioFromDocumentAudio(documentModel.Document.Audio).Quality;
            // Preselects the quality of the catalog entry matching the document's current audio,
            // or the first item otherwise.
            var currentFormat = qualitySettings.FirstOrDefault(v => v.Item.Equals(audio));

            if (!this.qualitySettings.MoveCurrentTo(currentFormat))
            {
                this.qualitySettings.MoveCurrentToFirst();
            }

            this.qualitySettings.CurrentChanged += new EventHandler(qualitySettingsCollectionView_CurrentChanged);
            this.OnPropertyChanged(new PropertyChangedEventArgs("QualitySettings"));
            this.qualitySettingsCollectionView_CurrentChanged(null, null);
        }

        /// <summary>
        /// End of the cascade: resolves the three selections plus the quality label to a catalog
        /// entry and applies it.
        /// </summary>
        private void qualitySettingsCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            // Several entries could share these values; the first in catalog order wins.
            var result = QuickTimePresentation.AudioFormats[(int)this.categories.CurrentItem.Item].
                           Where(p =>
                           {
                               if (p.Channels == this.channels.CurrentItem.Item)
                               {
                                   if (p.SampleRate == this.sampleRates.CurrentItem.Item)
                                   {
                                       return p.Quality == this.qualitySettings.CurrentItem.Item;
                                   }
                               }
                               return false;
                           }).FirstOrDefault();

            // The layout is rebuilt after the update because it reads the new format and channel
            // count from the document.
            this.documentModel.UpdateAudio(result.Format, result.Channels, result.SampleRate);
            this.UpdateLayout();
        }

        /// <summary>
        /// Detaches every handler before disposing each view, and suppresses finalization so the
        /// finalizer does not call this again.
        /// </summary>
        public void Dispose()
        {
            this.documentModel.PropertyChanged -= this.OnDocumentModelPropertyChanged;
            this.documentModel.Document.Clips.CollectionChanged -= OnDocumentModelClipsChanged;

            if (this.currentPipelineService != null)
            {
                this.currentPipelineService.PropertyChanged -= new PropertyChangedEventHandler(pipelineService_PropertyChanged);
            }

            if (this.categories != null)
            {
                this.categories.CurrentChanged -= new EventHandler(categoriesCollectionView_CurrentChanged);
                this.categories.Dispose();
            }

            if (this.channels != null)
            {
                this.channels.CurrentChanged -= new EventHandler(channelsCollectionView_CurrentChanged);
                this.channels.Dispose();
            }

            if (this.layout != null)
            {
                this.layout.CurrentChanged -= new EventHandler(layout_CurrentChanged);
                this.layout.Dispose();
            }

            if (this.sampleRates != null)
            {
                this.sampleRates.CurrentChanged -= new EventHandler(sampleRatesCollectionView_CurrentChanged);
                this.sampleRates.Dispose();
            }

            if (this.qualitySettings != null)
            {
                this.qualitySettings.CurrentChanged -= new EventHandler(qualitySettingsCollectionView_CurrentChanged);
                this.qualitySettings.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
