/*
 * Keeps the settings shown above one document in step with that document. Each choice is written
 * into the document or the document model, and the bindings here refresh when those report
 * changes. The device list is seeded from the pipeline browser and gains a placeholder for a
 * device the document names but the browser has not found. OnPipelinesChanged keeps that list
 * current after that. Containers, time bases and plug-ins become option lists once, in the
 * constructor. Each collection view gets its current item before its CurrentChanged handler is
 * attached, so the starting selection is not written back. Dispose removes the handlers and
 * disposes the views, the device entries and the video and audio view models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Contracts;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Container = Obratia.Soa.Pipeline.Container;
using Service = Obratia.Soa.Application.Pipeline.Vocabulary.Service;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The settings above a document: the pipeline device, the video and audio formats, the
    /// container and its settings, the clock, the handle length and the publish plug-in. The
    /// device list follows the devices found; a device the document names but that is not
    /// found stays in the list under its name.
    /// </summary>
    public class ConfigurationBannerViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Maps a column name from the device list's header to the PipelineServiceViewModel
        /// property it sorts by. A column name missing here makes the sort command throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> SortProperties = new Dictionary<string, string>
        {
            { "StatusText", "StateText" }, { "PipelineName", "Name" }, { "IPAddress", "IPAddress" }, { "Source", "Format" },
            { "Version", "Version" }, { "Type", "Presentation" }, { "NIC", "NICName" }
        };

        private readonly DocumentModel documentModel;
        private readonly ObservableCollection<PipelineServiceViewModel> pipelineServices = new ObservableCollection<PipelineServiceViewModel>();
        private readonly DisposableListCollectionView pipelineServiceViewModels;
        private readonly ObservableCollection<OptionViewModel<ContainerSettingsViewModel>> containerList = new ObservableCollection<OptionViewModel<ContainerSettingsViewModel>>();
        private readonly DisposableListCollectionView containers;
        private readonly VideoConfigurationViewModel videoConfigurationViewModel;
        private readonly AudioConfigurationViewModel audioConfigurationViewModel;
        private readonly List<OptionViewModel<TimeBase>> availableTimeBases;
        private readonly List<OptionViewModel<IPipelineControlPlugin>> availablePlugins;
        private ICommand sortCommand;
        private ICommand refreshCommand;

        public ConfigurationBannerViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
            videoConfigurationViewModel = new VideoConfigurationViewModel(documentModel);
            audioConfigurationViewModel = new AudioConfigurationViewModel(documentModel);

            foreach (PipelineService service in MainModel.PipelineServiceBrowser.Pipelines)
            {
                pipelineServices.Add(new PipelineServiceViewModel(service));
            }
            pipelineServiceViewModels = new DisposableListCollectionView(pipelineServices);
            Service documentService = documentModel.Document.Service;
            if (documentService != null && documentService.Name != null)
            {
                // Devices are matched by name. A placeholder holding only the name keeps the
                // document's choice visible until that device shows up.
                PipelineServiceViewModel named = pipelineServices.FirstOrDefault(p => p.Name == documentService.Name);
                if (named == null)
                {
                    named = new PipelineServiceViewModel(null) { Name = documentService.Name };
                    pipelineServices.Add(named);
                }
                pipelineServiceViewModels.MoveCurrentTo(named);
            }
            else
            {
                // A document with no device leaves the list without a current item.
                pipelineServiceViewModels.MoveCurrentTo(null);
            }
            // Attached only after the starting selection, so that selection is not written back to
            // the document.
            pipelineServiceViewModels.CurrentChanged += OnPipelineServiceChanged;
            MainModel.PipelineServiceBrowser.Pipelines.CollectionChanged += OnPipelinesChanged;

            containers = new DisposableListCollectionView(containerList);
            foreach (Container container in documentModel.Containers)
            {
                // The document's own container replaces the one of the same type, so its current
                // settings are shown. Other types appear with their own settings.
                Container current = container.GetType() == documentModel.Container.GetType() ? documentModel.Container : container;
                ContainerSettingsViewModel settings = ContainerSettingsViewModel.CreateViewModel(current);
                // A container for which no settings view model is made is left out of the list.
                if (settings != null)
                {
                    containerList.Add(new OptionViewModel<ContainerSettingsViewModel>(settings, settings.FriendlyName, containers));
                }
            }
            // Matches by reference. If no option holds the document's container, there is no
            // current item.
            containers.MoveCurrentTo(containerList.FirstOrDefault(o => o.Value.Container == documentModel.Container));
            containers.CurrentChanged += OnContainerChanged;

            TypeConverter timeBaseNames = TypeDescriptor.GetConverter(typeof(TimeBase));
            // Every TimeBase value becomes an option, named through the type's converter.
            availableTimeBases = Enum.GetValues(typeof(TimeBase)).Cast<TimeBase>()
                .Select(t => new OptionViewModel<TimeBase>(t, timeBaseNames.ConvertToString(t))).ToList();
            availablePlugins = MainModel.Plugins.Select(p => new OptionViewModel<IPipelineControlPlugin>(p, p.Name)).ToList();

            documentModel.PropertyChanged += OnDocumentModelPropertyChanged;
            documentModel.Document.PropertyChanged += OnDocumentPropertyChanged;
        }

        public DocumentModel DocumentModel
        {
            get { return documentModel; }
        }

        public OptionsModel OptionsModel
        {
            get { return MainModel.OptionsModel; }
        }

        #region Pipeline device
        /// <summary>
        /// The devices found; the current item is the document's device.
        /// </summary>
        public IEnumerable PipelineServiceViewModels
        {
            get { return pipelineServiceViewModels; }
        }

        /// <summary>
        /// Sorts the device list by a column of its header (the column's name is the parameter);
        /// the same column again sorts the other way.
        /// </summary>
        public ICommand SortCommand
        {
            get
            {
                return sortCommand ?? (sortCommand = new RelayCommand(p =>
                {
                    string property = SortProperties[(string)p];
                    SortDescriptionCollection sorts = pipelineServiceViewModels.SortDescriptions;
                    // Example: the first click on PipelineName sorts by Name ascending, a second
                    // click sorts descending and a third ascending again. A click on another
                    // column always starts ascending.
                    ListSortDirection direction = sorts.Count > 0 && sorts[0].PropertyName == property && sorts[0].Direction == ListSortDirection.Ascending
                        ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    // Only one key is kept, so a new column replaces the old sort.
                    sorts.Clear();
                    sorts.Add(new SortDescription(property, direction));
                }));
            }
        }

        public ICommand RefreshCommand
        {
            get { return refreshCommand ?? (refreshCommand = new RelayCommand(p => MainModel.PipelineServiceBrowser.Refresh())); }
        }

        private void OnPipelineServiceChanged(object sender, EventArgs e)
        {
            var selected = pipelineServiceViewModels.CurrentItem as PipelineServiceViewModel;
            // Picking a placeholder, which has no device behind it, leaves the document's service
            // unchanged.
            if (selected != null && selected.PipelineService != null)
            {
                // A new Service is built from the device entry's name, address, port and format.
                documentModel.Document.Service = new Service
                {
                    Name = selected.Name,
                    Address = selected.IPAddress,
                    Port = (ushort)selected.Port,
                    Format = selected.Format
                };
            }
        }

        /// <summary>
        /// A device found takes the place of the entry kept under its name; a device lost stays
        /// under its name while the document uses it.
        /// </summary>
        private void OnPipelinesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change that carries no old or no new items gives null for that list, so each loop
            // falls back to an empty array.
            foreach (PipelineService service in e.OldItems ?? new PipelineService[0])
            {
                PipelineServiceViewModel lost = pipelineServices.FirstOrDefault(p => p.PipelineService == service);
                // The current entry stays as a placeholder and loses only its device, so the
                // document's choice stays visible.
                if (lost == pipelineServiceViewModels.CurrentItem)
                {
                    lost.PipelineService = null;
                }
                else if (lost != null)
                {
                    // Any other lost entry is removed from the list and disposed.
                    pipelineServices.Remove(lost);
                    lost.Dispose();
                }
            }
            foreach (PipelineService service in e.NewItems ?? new PipelineService[0])
            {
                // A placeholder with the same name takes the device back, rather than a second
                // entry being added.
                PipelineServiceViewModel named = pipelineServices.FirstOrDefault(p => p.PipelineService == null && p.Name == service.Name);
                if (named != null)
                {
                    named.PipelineService = service;
                }
                else
                {
                    pipelineServices.Add(new PipelineServiceViewModel(service));
                }
            }
        }
        #endregion

        #region Formats and container
        public VideoConfigurationViewModel VideoConfigurationViewModel
        {
            get { return videoConfigurationViewModel; }
        }

        public AudioConfigurationViewModel AudioConfigurationViewModel
        {
            get { return audioConfigurationViewModel; }
        }

        /// <summary>
        /// One of each container, the document's with its settings; the current item is the
        /// document's.
        /// </summary>
        public IEnumerable Containers
        {
            get { return containers; }
        }

        public bool EnableContainers
        {
            // The container choice is locked while a preview is requested or the document is
            // activated.
            get { return !documentModel.PreviewRequested && !documentModel.Activated; }
        }

        /// <summary>
        /// Also taken again after the settings dialog of the current container was closed with
        /// OK (the view moves the current item away and back).
        /// </summary>
        private void OnContainerChanged(object sender, EventArgs e)
        {
            var selected = containers.CurrentItem as OptionViewModel<ContainerSettingsViewModel>;
            if (selected != null)
            {
                // The container instance held by the option, with any settings changed in its
                // dialog, becomes the document's.
                documentModel.UpdateContainer(selected.Value.Container);
            }
        }
        #endregion

        #region Clock and handles
        public IEnumerable AvailableTimeBases
        {
            get { return availableTimeBases; }
        }

        public object SelectedTimeBase
        {
            // The option holding the document's time base, or null when none does.
            get { return availableTimeBases.FirstOrDefault(o => o.Value == documentModel.Document.TimeBase); }
            set
            {
                // Values that are not time base options are ignored.
                var option = value as OptionViewModel<TimeBase>;
                if (option != null)
                {
                    documentModel.UpdateTimeBase(option.Value);
                }
                // Raised every time, so the view reads back the document's time base and shows
                // what was actually kept.
                OnPropertyChanged("SelectedTimeBase");
            }
        }

        /// <summary>
        /// The frames captured before and after each clip, kept as whole seconds.
        /// </summary>
        public TimeCode HandleLength
        {
            get
            {
                // The whole seconds become time code at the presentation's frame rate, with its
                // drop-frame suggestion. Example: 5 seconds at 25 frames per second shows as
                // 00:00:05:00.
                return TimeCode.FromTimeSpan(TimeSpan.FromSeconds(documentModel.Document.HandleLength),
                    documentModel.Presentation.FrameRate, documentModel.IsDropFrameSuggested);
            }
            set
            {
                // Fractions of a second are dropped: 5.5 seconds is stored as 5, and the raised
                // change makes the view show 5.
                documentModel.Document.HandleLength = (uint)value.ToTimeSpan().TotalSeconds;
                OnPropertyChanged("HandleLength");
            }
        }

        /// <summary>
        /// Handles are captured by log and schedule documents.
        /// </summary>
        public Visibility HandleVisibility
        {
            // Other document models hide the handle setting.
            get { return documentModel is LogDocumentModel || documentModel is ScheduleDocumentModel ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion

        #region Publish plug-in
        public IEnumerable AvailablePlugins
        {
            get { return availablePlugins; }
        }

        /// <summary>
        /// The plug-in of the document's publish settings ("None" without). Choosing another
        /// plug-in opens its settings, which become the document's.
        /// </summary>
        public object SelectedPlugin
        {
            get
            {
                // A document without publish settings looks up Guid.Empty, the identifier the
                // setter below treats as "None".
                Guid id = documentModel.Document.Publish == null ? Guid.Empty : documentModel.Document.Publish.Identifier;
                return availablePlugins.FirstOrDefault(o => o.Value.ID == id);
            }
            set
            {
                var option = value as OptionViewModel<IPipelineControlPlugin>;
                // Choosing the plug-in already in use does nothing.
                if (option != null && option != SelectedPlugin)
                {
                    IPipelineControlPlugin plugin = option.Value;
                    if (plugin.ID == Guid.Empty)
                    {
                        // "None" clears the publish settings at once.
                        documentModel.Document.Publish = null;
                    }
                    else
                    {
                        // The view shows the plug-in's settings dialog. The document's publish
                        // settings change only when that dialog writes them.
                        FireDisplayDialog(plugin);
                    }
                }
                // Raised every time, so the view shows the document's plug-in again. A dialog that
                // writes nothing therefore leaves the old choice selected.
                OnPropertyChanged("SelectedPlugin");
            }
        }

        /// <summary>
        /// Shown once a plug-in besides "None" is installed.
        /// </summary>
        public Visibility PublishVisibility
        {
            get { return availablePlugins.Count > 1 ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion

        private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PreviewRequested" || e.PropertyName == "Activated")
            {
                OnPropertyChanged("EnableContainers");
            }
            else if (e.PropertyName == "Presentation")
            {
                // The presentation gives the frame rate in which the handle length is shown, so
                // the shown value must be read again.
                OnPropertyChanged("HandleLength");
                OnPropertyChanged("SelectedTimeBase");
            }
        }

        /// <summary>
        /// The plug-in's settings dialog writes the document's publish settings.
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Publish")
            {
                // New settings written by a plug-in's dialog arrive here and move the selection to
                // that plug-in.
                OnPropertyChanged("SelectedPlugin");
            }
        }

        public void Dispose()
        {
            // The handlers are removed before the views are disposed, so no change made during
            // disposal reaches the document.
            documentModel.PropertyChanged -= OnDocumentModelPropertyChanged;
            documentModel.Document.PropertyChanged -= OnDocumentPropertyChanged;
            MainModel.PipelineServiceBrowser.Pipelines.CollectionChanged -= OnPipelinesChanged;
            pipelineServiceViewModels.CurrentChanged -= OnPipelineServiceChanged;
            containers.CurrentChanged -= OnContainerChanged;
            pipelineServiceViewModels.Dispose();
            containers.Dispose();
            // Disposes every device entry still in the list, placeholders included.
            foreach (PipelineServiceViewModel service in pipelineServices)
            {
                service.Dispose();
            }
            videoConfigurationViewModel.Dispose();
            audioConfigurationViewModel.Dispose();
        }
    }
}
