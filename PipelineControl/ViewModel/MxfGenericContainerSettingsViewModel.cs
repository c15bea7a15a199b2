/*
 * Binds an MXF generic container's writer style, VANC size and VBI line settings to the settings
 * UI. Style controls whether file buffering is offered. The Open and Closed setters write Style
 * and then call PropertiesChanged, which notifies both style flags before the base refresh. None,
 * InsertVanc and InsertVbi act as one radio group derived from VancSize and VbiLine. Each of their
 * setters writes the underlying values and then notifies all three flags, because changing one
 * mode can change the others.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using Obratia.Soa.Pipeline;

    public class MxfGenericContainerSettingsViewModel : ContainerSettingsViewModel
    {
        public MxfGenericContainerSettingsViewModel(MxfGenericContainer container)
            : base(container)
        {
        }
        
        /// <summary>
        /// After the model is written, SupportsFileBuffering and FileBuffering are notified so that
        /// controls bound to them re-read after a style change.
        /// </summary>
        public override void UpdateStorageModel()
        {
            var container = this.Container as MxfGenericContainer;

            // Buffering maps to NAS and no buffering to SAN; FileBuffering is false whenever the
            // style is Closed.
            if (this.FileBuffering)
            {
                container.StorageModel = StorageModel.NAS;
            }
            else
            {
                container.StorageModel = StorageModel.SAN;
            }
            this.OnPropertyChanged("SupportsFileBuffering");
            this.OnPropertyChanged("FileBuffering");
        }

        public override bool SupportsFileBuffering
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                // Only the Open style allows file buffering.
                return container.Style == MxfGenericContainerWriter.Open;
            }
        }

        public override void PropertiesChanged()
        {
            this.OnPropertyChanged("Open");
            this.OnPropertyChanged("Closed");
            
            base.PropertiesChanged();
        }

        public bool Open
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                return container.Style == MxfGenericContainerWriter.Open;
            }
            set
            {
                var container = this.Container as MxfGenericContainer;
                // Only true writes the style; a false value leaves Style unchanged but still
                // refreshes every notification.
                if (value)
                {
                    container.Style = MxfGenericContainerWriter.Open;
                }

                // Choosing a style refreshes everything, so storage model and buffering follow the
                // new style.
                this.PropertiesChanged();
            }
        }

        public bool Closed
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                return container.Style == MxfGenericContainerWriter.Closed;
            }
            set
            {
                var container = this.Container as MxfGenericContainer;
                // Mirrors Open: Closed = false does not switch the style back to Open.
                if (value)
                {
                    container.Style = MxfGenericContainerWriter.Closed;
                }
                
                this.PropertiesChanged();
            }
        }

        public int VancSize
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                return container.VancSize;
            }
            set
            {
                var container = this.Container as MxfGenericContainer;

                // The change check avoids redundant notifications, and InsertVanc is notified too
                // because it is derived from the size.
                if (container.VancSize != value)
                {
                    container.VancSize = value;
                    this.OnPropertyChanged("VancSize");
                    this.OnPropertyChanged("InsertVanc");
                }
            }
        }

        public int VbiLine
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                return container.VbiLine;
            }
            set
            {
                var container = this.Container as MxfGenericContainer;

                // InsertVbi is derived from VbiLine being positive, so it is notified whenever the
                // line changes.
                if (container.VbiLine != value)
                {
                    container.VbiLine = value;
                    this.OnPropertyChanged("VbiLine");
                    this.OnPropertyChanged("InsertVbi");
                }
            }
        }

        public int VbiLineCount
        {
            get
            {
                var container = this.Container as MxfGenericContainer;
                return container.VbiLineCount;
            }
            set
            {
                var container = this.Container as MxfGenericContainer;

                // No flag depends on the line count, so only its own notification is raised.
                if (container.VbiLineCount != value)
                {
                    container.VbiLineCount = value;
                    this.OnPropertyChanged("VbiLineCount");    
                }
            }
        }

        /// <summary>
        /// Setting None to false changes nothing, because None is derived from the two insert
        /// flags.
        /// </summary>
        public bool None
        {
            get
            {
                return !this.InsertVanc && !this.InsertVbi;
            }
            set
            {
                // For example, None = true with VancSize 1024 calls InsertVanc = false, which
                // stores 0, and InsertVbi = false, which zeroes VbiLine and VbiLineCount, so None
                // then reads true.
                if (value)
                {
                    this.InsertVanc = false;
                    this.InsertVbi = false;
                }
                this.OnPropertyChanged("None");
                this.OnPropertyChanged("InsertVanc");
                this.OnPropertyChanged("InsertVbi");
            }
        }

        public bool InsertVanc
        {
            get
            {
                return this.VancSize > 0;
            }
            set
            {
                // Turning VANC on uses 1024 and clears VBI, because the two modes exclude each
                // other; off stores 0.
                this.VancSize = value ? 1024 : 0;
                // Trace: InsertVanc = true while VbiLine is 21 stores VancSize 1024, then
                // InsertVbi = false zeroes VbiLine and VbiLineCount. None and InsertVbi then read
                // false. Turning VANC off leaves VBI as it is.
                if (value)
                {
                    this.InsertVbi = false;
                }
                this.OnPropertyChanged("None");
                this.OnPropertyChanged("InsertVanc");
                this.OnPropertyChanged("InsertVbi");
            }
        }

        public bool InsertVbi
        {
            get
            {
                return this.VbiLine > 0;
            }
            set
            {
                // VBI on means line 21 with a count of 1; off zeroes both, and VANC is cleared
                // because the modes exclude each other.
                this.VbiLine = value ? 21 : 0;
                this.VbiLineCount = value ? 1 : 0;
                // Turning VBI on calls InsertVanc = false, which stores VancSize 0 and does not
                // call back into InsertVbi, because that setter only clears VBI when it is given
                // true. Turning VBI off leaves VANC unchanged, so None becomes true only if
                // VancSize is already 0.
                if (value)
                {
                    this.InsertVanc = false;
                }
                this.OnPropertyChanged("None");
                this.OnPropertyChanged("InsertVanc");
                this.OnPropertyChanged("InsertVbi");
            }
        }
    }
}
