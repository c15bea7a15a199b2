using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Level meters of up to 16 audio channels and the choice of the channel pairs that are
    /// previewed, kept in the document's AudioPreview.
    /// </summary>
    public class AudioMonitorViewModel : BaseViewModel, IDisposable
    {
        private const int ChannelCount = 16;
        private const double Silence = -72.0;
        private readonly DocumentModel documentModel;
        private readonly ObservableCollection<bool> includeAudioChannels;

        public AudioMonitorViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
            AudioPreview preview = documentModel.Document.AudioPreview;
            List<bool> channels = preview != null && preview.Channels != null ? preview.Channels : new List<bool>();
            includeAudioChannels = new ObservableCollection<bool>(channels.Concat(Enumerable.Repeat(true, Math.Max(0, ChannelCount - channels.Count))));
            // A choice goes into the document only when it is made.
            includeAudioChannels.CollectionChanged += (s, e) => documentModel.Document.AudioPreview = new AudioPreview { Channels = includeAudioChannels.ToList() };
            documentModel.PropertyChanged += OnDocumentModelPropertyChanged;
        }

        /// <summary>
        /// Meter heights, one unit per dB above silence (-72 dB); channels the document lacks
        /// read 0.
        /// </summary>
        public double[] AverageLevels
        {
            get
            {
                float[] levels = documentModel.AverageLevels ?? new float[0];
                return Enumerable.Range(0, ChannelCount)
                    .Select(i => i < levels.Length ? Math.Max(0.0, levels[i] - Silence) : 0.0).ToArray();
            }
        }

        /// <summary>
        /// One flag per channel; the view binds the first channel of each pair.
        /// </summary>
        public IList<bool> IncludeAudioChannels
        {
            get { return includeAudioChannels; }
        }

        private void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AverageLevels")
            {
                OnPropertyChanged("AverageLevels");
            }
        }

        public void Dispose()
        {
            documentModel.PropertyChanged -= OnDocumentModelPropertyChanged;
        }
    }
}
