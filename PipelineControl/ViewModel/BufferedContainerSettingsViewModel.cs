/*
 * Shares optional disk buffering between container view models: a buffer path and a flag that
 * decides whether the path is written out. Subclasses call ParseDiskBufferingParameters when
 * loading from a container and CreateDiskBufferingParameters when building one.
 */
namespace Obratia.Soa.Application.Pipeline.ViewModel {
    using System;
    using Obratia.Soa.Vocabulary;
    using System.ComponentModel;
    using Obratia.Soa.Application.Pipeline.Model;

    public abstract class BufferedContainerSettingsViewModel : ContainerSettingsViewModel {
        #region Attributes

        protected string bufferPath;
        protected bool useDiskBuffering;

        #endregion

        #region Constructor / Factory 

        public BufferedContainerSettingsViewModel(Container container) : base(container) { }

        #endregion

        #region Instance Properties

        public string BufferPath {
            get { return bufferPath; }
            set {
                bufferPath = value;
                OnPropertyChanged(new PropertyChangedEventArgs("BufferPath"));
            }
        }

        public bool UseDiskBuffering {
            get { return useDiskBuffering; }
            set {
                useDiskBuffering = value;
                OnPropertyChanged(new PropertyChangedEventArgs("UseDiskBuffering"));
            }
        }

        #endregion
        #region Helper methods

        protected void CreateDiskBufferingParameters(Container container) {
            // The BufferPath parameter is written only when buffering is on, so a container built
            // with buffering off has no such parameter.
            if (useDiskBuffering) {
                Parameter p = container.AddParameter(DocumentModel.BufferPath, typeof(String));
                p.Value = BufferPath;
            }
        }

        protected void ParseDiskBufferingParameters(Container container) {
            Parameter bufferParameter = container[DocumentModel.BufferPath];

            if (bufferParameter == null) {
                // A missing parameter is added to the source container, so reading a container
                // also changes it.
                bufferParameter = container.AddParameter(DocumentModel.BufferPath, typeof(String));
            }

            // Fields are set directly rather than through the properties, so no change notices are
            // raised while loading.
            bufferPath = bufferParameter.ValueString;
            // Buffering counts as on whenever the stored path is not empty, which matches
            // CreateDiskBufferingParameters leaving the parameter out when buffering is off.
            useDiskBuffering = (bufferPath != "");
        }

        #endregion
    }
}
