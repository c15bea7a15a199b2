/*
 * Exposes an MXF atom container's writer style and VANC size to the settings UI, writing each
 * change straight into the container and raising change notifications for the bound properties.
 * Open and Closed are two views of the single Style value, and each of their setters recomputes
 * the storage model from the new style through UpdateStorageModel. InsertVanc is derived from
 * VancSize, so a change of size notifies both.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using Obratia.Soa.Pipeline;

    public class MxfAtomContainerSettingsViewModel : ContainerSettingsViewModel
    {
        public MxfAtomContainerSettingsViewModel(MxfAtomContainer container)
            : base(container)
        {
        }

        /// <summary>
        /// The storage model is derived from Style alone and is recomputed after each style change
        /// made through Open or Closed.
        /// </summary>
        public override void UpdateStorageModel()
        {
            var container = this.Container as MxfAtomContainer;

            // Open writes to DAS and Closed to SAN; this mapping ignores buffering, which this
            // container does not support.
            if (container.Style == MxfAtomWriter.Open)
            {
                container.StorageModel = StorageModel.DAS;
            }
            else
            {
                container.StorageModel = StorageModel.SAN;
            }
        }

        public override bool SupportsFileBuffering
        {
            get
            {
                return false;
            }
        }
        
        public bool Open
        {
            get
            {
                var container = this.Container as MxfAtomContainer;
                return container.Style == MxfAtomWriter.Open;
            }
            set
            {
                var container = this.Container as MxfAtomContainer;
                // Setting either style refreshes both radio flags, then the storage model.
                container.Style = value ? MxfAtomWriter.Open : MxfAtomWriter.Closed;
                this.OnPropertyChanged("Open");
                this.OnPropertyChanged("Closed");
                this.UpdateStorageModel();
            }
        }

        public bool Closed
        {
            get
            {
                var container = this.Container as MxfAtomContainer;
                return container.Style == MxfAtomWriter.Closed;
            }
            set
            {
                var container = this.Container as MxfAtomContainer;
                // Setting Closed to false selects Open, so the two flags stay complementary; for
                // example, Closed = false gives Style Open and StorageModel DAS.
                container.Style = value ? MxfAtomWriter.Closed : MxfAtomWriter.Open;
                this.OnPropertyChanged("Open");
                this.OnPropertyChanged("Closed");
                this.UpdateStorageModel();
            }
        }
        
        public int VancSize
        {
            get
            {
                var container = this.Container as MxfAtomContainer;
                return container.VancSize;
            }
            set
            {
                var container = this.Container as MxfAtomContainer;

                // The equality check skips redundant notifications; for example, setting
                // InsertVanc to true when VancSize is already 1024 raises nothing.
                if (container.VancSize != value)
                {
                    container.VancSize = value;
                    this.OnPropertyChanged("VancSize");
                    this.OnPropertyChanged("InsertVanc");
                }
            }
        }
        
        public bool InsertVanc
        {
            get
            {
                // Any positive size reads as inserted, so a size of 512 set on the container reads
                // as true, while setting true here overwrites it with 1024.
                return this.VancSize > 0;
            }
            set
            {
                // Unlike the generic container, there is no VBI mode here, so enabling VANC needs
                // no other flag cleared and raises no change of its own beyond VancSize.
                this.VancSize = value ? 1024 : 0;
            }
        }	
    }
}
