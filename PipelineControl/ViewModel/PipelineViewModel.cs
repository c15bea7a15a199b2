/*
 * View models that bind container settings to a UI, plus a lazily loaded tree of interplay folder
 * URIs. Each container view model casts the base Container to its concrete type and reads or
 * writes that object's properties directly, raising change notifications by property name.
 * UpdateStorageModel maps the FileBuffering flag to StorageModel.NAS when set and StorageModel.SAN
 * when clear, except in the Essence view model, which leaves its container alone. Folder nodes are
 * built only through CreateRoot or AddChild, and each node asks the shared
 * AvidMxfContainerSettingsViewModel for its children the first time InterplayFolders is read.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class MovContainerSettingsViewModel : ContainerSettingsViewModel 
    {
        public MovContainerSettingsViewModel(MovContainer container)
            : base(container) { }

        public override bool SupportsFileBuffering
        {
            get { return true; }
        }

        /// <summary>
        /// Keeps the writer style consistent with buffering: buffering turns Closed into Segmented,
        /// and no buffering turns Segmented back into Closed, while Open is left as is. Either way
        /// the Closed property still reads true, because it covers both styles.
        /// </summary>
        public override void UpdateStorageModel()
        {
            var c = Container as MovContainer;
            if (FileBuffering)
            {
                c.StorageModel = StorageModel.NAS;
                if (c.Style == MovWriter.Closed)
                {
                    c.Style = MovWriter.Segmented;
                }
            }
            else
            {
                c.StorageModel = StorageModel.SAN;
                if (c.Style == MovWriter.Segmented)
                {
                    c.Style = MovWriter.Closed;
                }
            }
        }

        /// <summary>
        /// Open and Closed are computed from Style, which other setters change, so both names are
        /// raised before the base notifications.
        /// </summary>
        public override void PropertiesChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Open"));
            OnPropertyChanged(new PropertyChangedEventArgs("Closed"));
            base.PropertiesChanged();
        }

        /// <summary>
        /// The setter only writes Style when given true. Setting false leaves Style unchanged but
        /// still raises notifications.
        /// </summary>
        public bool Open
        {
            get
            {
                var c = Container as MovContainer;
                return c.Style == MovWriter.Open;
            }
            set
            {
                var c = Container as MovContainer;
                if (value)
                {
                    c.Style = MovWriter.Open;
                }
                PropertiesChanged();
            }
        }

        /// <summary>
        /// The setter chooses between the two closed styles from FileBuffering. For example,
        /// FileBuffering on and value true gives Segmented, which is the same style
        /// UpdateStorageModel would pick.
        /// </summary>
        public bool Closed
        {
            get
            {
                var c = Container as MovContainer;
                return c.Style == MovWriter.Closed || c.Style == MovWriter.Segmented;
            }
            set
            {
                var c = Container as MovContainer;
                if (value)
                {
                    c.Style = FileBuffering ? MovWriter.Segmented : MovWriter.Closed;
                }
                PropertiesChanged();
            }
        }

        /// <summary>
        /// Writes through only on a real change and raises just this property's name, unlike Open
        /// and Closed, which call PropertiesChanged.
        /// </summary>
        public bool InsertCaptionTrack
        {
            get
            {
                var c = Container as MovContainer;
                return c.InsertCaptionTrack;
            }
            set
            {
                var c = Container as MovContainer;
                if (c.InsertCaptionTrack != value)
                {
                    c.InsertCaptionTrack = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("InsertCaptionTrack"));
                }
            }
        }

        public bool EnableTimeCodeTrack
        {
            get
            {
                var c = Container as MovContainer;
                return c.EnableTimeCodeTrack;
            }
            set
            {
                var c = Container as MovContainer;
                if (c.EnableTimeCodeTrack != value)
                {
                    c.EnableTimeCodeTrack = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("EnableTimeCodeTrack"));
                }
            }
        }

        public bool TimecodeCoherence
        {
            get
            {
                var c = Container as MovContainer;
                return c.TimecodeCoherence;
            }
            set
            {
                var c = Container as MovContainer;
                if (c.TimecodeCoherence != value)
                {
                    c.TimecodeCoherence = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("TimecodeCoherence"));
                }
            }
        }
    }

    public class TifoContainerSettingsViewModel : ContainerSettingsViewModel
    {
        public TifoContainerSettingsViewModel(TifoContainer container)
            : base(container) { }

        public override bool SupportsFileBuffering
        {
            get { return true; }
        }

        public override void PropertiesChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("UseVersion4"));
            base.PropertiesChanged();
        }

        /// <summary>
        /// True writes Version 4 and false writes 3. The getter is true only for exactly 4, so a
        /// Version of 5 reads false, and clearing the box then stores 3.
        /// </summary>
        public bool UseVersion4
        {
            get
            {
                var c = Container as TifoContainer;
                return c.Version == 4;
            }
            set
            {
                var c = Container as TifoContainer;
                c.Version = (uint)(value ? 4 : 3);
                PropertiesChanged();
            }
        }

        /// <summary>
        /// Same NAS/SAN mapping as the MOV model, but with no writer style to adjust.
        /// </summary>
        public override void UpdateStorageModel()
        {
            var c = Container as TifoContainer;
            if (FileBuffering)
            {
                c.StorageModel = StorageModel.NAS;
            }
            else
            {
                c.StorageModel = StorageModel.SAN;
            }
        }
    }

    public class EssenceContainerSettingsViewModel : ContainerSettingsViewModel
    {
        public EssenceContainerSettingsViewModel(EssenceContainer container)
            : base(container) { }

        public override bool SupportsFileBuffering
        {
            get { return true; }
        }

        /// <summary>
        /// Empty, so toggling FileBuffering never changes an Essence container.
        /// </summary>
        public override void UpdateStorageModel()
        {
        }
    }

    public class SV3ContainerSettingsViewModel : ContainerSettingsViewModel
    {
        public SV3ContainerSettingsViewModel(SV3Container container)
            : base(container) { }

        public override bool SupportsFileBuffering
        {
            get { return true; }
        }

        public override void UpdateStorageModel()
        {
            var c = Container as SV3Container;
            if (FileBuffering)
            {
                c.StorageModel = StorageModel.NAS;
            }
            else
            {
                c.StorageModel = StorageModel.SAN;
            }
        }
    }

    /// <summary>
    /// One node in a tree of interplay URIs. Each node shares the same
    /// AvidMxfContainerSettingsViewModel so it can fetch its own children.
    /// </summary>
    public class InterplayFolderViewModel
    {
        /// <summary>
        /// Null means the children have not been loaded yet. The first AddChild call or the first
        /// read of InterplayFolders replaces it.
        /// </summary>
        private ObservableCollection<InterplayFolderViewModel> interplayFolders = null;
        private string uri;
        private InterplayFolderViewModel parent;
        private AvidMxfContainerSettingsViewModel avidMxfContainer;

        public static InterplayFolderViewModel CreateRoot(string folder, AvidMxfContainerSettingsViewModel avidMxfContainer)
        {
            var result = new InterplayFolderViewModel();
            result.uri = "interplay://" + folder;

            result.avidMxfContainer = avidMxfContainer;

            result.AddChild(result.uri + "/Incoming Media");
            result.AddChild(result.uri + "/Projects");

            return result;
        }

        private InterplayFolderViewModel() { }

        public string Folder
        {
            get
            {
                var idx = uri.LastIndexOf("/");
                if (idx > 0)
                {
                    return uri.Substring(idx + 1);
                }
                return uri;
            }
        }

        public string Uri
        {
            get
            {
                return uri;
            }
        }

        public InterplayFolderViewModel AddChild(string uri)
        {
            var child = new InterplayFolderViewModel();
            // Leading and trailing slashes are stripped, so a child URI ending in "/" does not
            // make Folder return an empty name.
            child.uri = uri.Trim("/".ToCharArray());
            child.parent = this;
            child.avidMxfContainer = avidMxfContainer;
            // Creating the collection here also marks the node as loaded. A node that gets
            // children through AddChild will therefore never load more through GetChildren.
            if (interplayFolders == null)
            {
                interplayFolders = new ObservableCollection<InterplayFolderViewModel>();
            }
            interplayFolders.Add(child);
            return child;
        }


        public ObservableCollection<InterplayFolderViewModel> InterplayFolders
        {
            get
            {
                // Lazy load that runs once. The collection is assigned before the loop so AddChild
                // fills it instead of creating another, and later reads return the cached
                // collection even when it is empty.
                if (interplayFolders == null)
                {
                    interplayFolders = new ObservableCollection<InterplayFolderViewModel>();
                    // Each returned URI goes through AddChild, which trims it, links it to this
                    // node as parent and passes on the shared container.
                    var models = avidMxfContainer.GetChildren(uri);

                    foreach (var m in models)
                    {
                        AddChild(m);
                    }
                }

                return interplayFolders;
            }
        }
    }
}
