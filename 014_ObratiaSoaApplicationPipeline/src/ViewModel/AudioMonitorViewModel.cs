using System;
using System.Collections.Generic;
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

        public AudioMonitorViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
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
        public List<bool> IncludeAudioChannels
        {
            get
            {
                DocumentBase document = documentModel.Document;
                if (document.AudioPreview == null || document.AudioPreview.Channels == null || document.AudioPreview.Channels.Count < ChannelCount)
                {
                    document.AudioPreview = new AudioPreview { Channels = Enumerable.Repeat(true, ChannelCount).ToList() };
                }
                return document.AudioPreview.Channels;
            }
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
