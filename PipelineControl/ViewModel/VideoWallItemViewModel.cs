/*
 * Presents one document as a tile on a video wall: status colour and text, time code, display
 * name, preview image size and two audio level bars. It subscribes to the DocumentModel's
 * PropertyChanged and ImageSourceChanged events and translates each model change into change
 * notifications for the display properties that derive from it. The property sections are rebuilt
 * when the document's dirty flag changes, unless a property dialog is open. Dispose, or the
 * finalizer as a fallback, detaches the handlers from the current model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class VideoWallItemViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Default tile height. The width, the meter thresholds and the level bars all scale from
        /// this value.
        /// </summary>
        private double imageSourceHeight = 240;
        private DocumentModel documentModel;
        private readonly List<object> propertyViewModels = new List<object>();

        /// <summary>
        /// Raised only by WiggleVideoItem.
        /// </summary>
        public event EventHandler RequestWiggle;
        
        public VideoWallItemViewModel(DocumentModel documentModel)
        {
            DocumentModel = documentModel;
            InitializePropertyViewModels();
        }

        /// <summary>
        /// Falls back to Dispose when the object is finalized without an explicit Dispose call.
        /// </summary>
        ~VideoWallItemViewModel()
        {
            Dispose();
        }

        public DocumentModel DocumentModel
        {
            get { return documentModel; }
            set
            {
                // Null and the same instance are ignored, so handlers are attached at most once
                // per model. The old model is detached before the new one is attached; without
                // that step the old model would keep raising events into this tile.
                if (!ReferenceEquals(documentModel, value) && value != null)
                {
                    if (documentModel != null)
                    {
                        documentModel.PropertyChanged -= documentModel_PropertyChanged;
                        documentModel.ImageSourceChanged -= documentModel_ImageSourceChanged;
                    }
                    documentModel = value;
                    documentModel.PropertyChanged += documentModel_PropertyChanged;
                    documentModel.ImageSourceChanged += documentModel_ImageSourceChanged;
                }
            }
        }

        /// <summary>
        /// Recording takes priority over engine state. The colour is null while the engine is
        /// idle.
        /// </summary>
        public Brush StatusColor
        {
            get
            {
                // Order matters: a recording document is red even while its engine is active.
                // Otherwise, Active with Playout is green, Active with any other operation is
                // yellow, and any remaining non-Idle state, Retry included, is white.
                Brush result = null;
                if (documentModel.IsRecording)
                {
                    result = Brushes.Red;
                }
                else if (documentModel.EngineState == EngineState.Active)
                {
                    result = (documentModel.EngineOperation == EngineOperation.Playout) ? Brushes.Green : Brushes.Yellow;
                }
                else if (documentModel.EngineState != EngineState.Idle)
                {
                    result = Brushes.White;
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the same priority order as StatusColor. Retry (reconnecting) gets its own text while
        /// its colour stays white. The text is empty while idle.
        /// </summary>
        public string StatusText
        {
            get
            {
                string result = string.Empty;

                if (documentModel.IsRecording)
                {
                    result = Resources.EngineStateCapturing;
                }
                else if (documentModel.EngineState == EngineState.Active)
                {
                    if (documentModel.EngineOperation == EngineOperation.Playout)
                    {
                        result = Resources.EngineOperationPlayingOut;
                    }
                    else
                    {
                        result = Resources.EngineStateWaiting;
                    }
                }
                else if (documentModel.EngineState == EngineState.Retry)
                {
                    result = Resources.EngineStateReconnecting;
                }
                else if (documentModel.EngineState != EngineState.Idle)
                {
                    result = Resources.EngineStatePreviewing;
                }

                return result;
            }
        }

        public string CurrentTimeCodeText
        {
            get
            {
                if (DocumentModel.CurrentTimeCode != null)
                {
                    // The drop-frame flag picks only the separator before the frames: drop-frame
                    // uses "00:00:00;00" and non-drop uses "00:00:00:00".
                    string formatSuffix = string.Format("00:00:00{0}00", DocumentModel.CurrentTimeCode.DropFrame ? ";" : ":");
                    return DocumentModel.CurrentTimeCode.ToString(formatSuffix);
                }
                // An empty string clears the bound text when there is no time code.
                return "";
            }
        }

        public string DisplayName
        {
            get
            {
                // For example, a dirty document whose path ends in cam1.mov shows "cam1*", and a
                // document with no path shows "{Untitled}".
                string result = "{Untitled}";
                if (DocumentModel.Path != null)
                {
                    result = Path.GetFileNameWithoutExtension(DocumentModel.Path);
                }
                if (DocumentModel.IsDirty)
                {
                    result += "*";
                }
                return result;
            }
        }

        public IEnumerable PropertyViewModels
        {
            get { return propertyViewModels; }
        }

        private void InitializePropertyViewModels()
        {
            // While a property dialog is open the list is left untouched, so the dialog keeps the
            // section objects it is bound to. Changes made in the meantime are picked up only at
            // the next IsDirty change.
            if (!IsPropertyDialogOpen)
            {
                propertyViewModels.Clear();

                propertyViewModels.Add(new GeneralPropertiesViewModel(documentModel));
                propertyViewModels.Add(new PluginPropertiesViewModel(documentModel));

                OnPropertyChanged("PropertyViewModels");
            }
        }

        private void documentModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps model property names to the display properties derived from them. Any name not
            // listed here raises nothing.
            if (e.PropertyName == "IsRecording" || e.PropertyName == "EngineState" || e.PropertyName == "EngineOperation")
            {
                OnPropertyChanged("StatusText");
                OnPropertyChanged("StatusColor");
            }
            else if (e.PropertyName == "CurrentTimeCode")
            {
                OnPropertyChanged("CurrentTimeCodeText");
            }
            else if (e.PropertyName == "IsDirty")
            {
                OnPropertyChanged("DisplayName");
                // An IsDirty change also rebuilds the property sections, which is how they refresh
                // after edits.
                InitializePropertyViewModels();
            }
            else if (e.PropertyName == "AverageLevels")
            {
                // Both bars read from the single AverageLevels collection, so both are notified.
                OnPropertyChanged(new PropertyChangedEventArgs("AverageLevel1"));
                OnPropertyChanged(new PropertyChangedEventArgs("AverageLevel2"));
            }
        }

        private void documentModel_ImageSourceChanged(object sender, EventArgs e)
        {
            // Size notifications accompany the image so that bindings re-read the tile dimensions
            // along with it.
            OnPropertyChanged(new PropertyChangedEventArgs("ImageSource"));
            OnPropertyChanged("ImageSourceHeight");
            OnPropertyChanged("ImageSourceWidth");
        }

        public bool IsPropertyDialogOpen
        {
            get;
            set;
        }

        public double ImageSourceHeight
        {
            get { return imageSourceHeight; }
            set
            {
                // Notifies even when the value is unchanged, including the width and meter levels
                // that scale from the height.
                imageSourceHeight = value;
                OnPropertyChanged("ImageSourceHeight");
                OnPropertyChanged("ImageSourceWidth");
                OnPropertyChanged("YellowLevel");
                OnPropertyChanged("GreenLevel");
            }
        }

        public double ImageSourceWidth
        {
            get
            {
                // Display aspect ratio: 1920x1080 gives about 1.778, so the default height of 240
                // yields a width of about 426.7. The cast makes the division fractional. A zero
                // display height gives an infinite or NaN width instead of an exception.
                double dar = (double)documentModel.Presentation.DisplayWidth / documentModel.Presentation.DisplayHeight;
                return (dar * imageSourceHeight);
            }
        }

        public double YellowLevel
        {
            // With a height of 240, yellow starts at 216 and green at 168.
            get { return ImageSourceHeight * 0.9; }
        }

        public double GreenLevel
        {
            get { return ImageSourceHeight * 0.7; }
        }

        public float AverageLevel1
        {
            // Maps a level L onto a bar height of ImageSourceHeight*(L+72)/72. With a height of
            // 240, a level of -36 gives 120 and 0 gives the full 240. Levels below -72 are clamped
            // to 0, and levels above 0 exceed the height.
            get { return (float) Math.Max(0, (ImageSourceHeight*(documentModel.AverageLevels[0] + 72)/72)); }
        }

        public float AverageLevel2
        {
            // Same mapping for the second entry of AverageLevels, which must therefore hold at
            // least two values.
            get { return (float) Math.Max(0, (ImageSourceHeight*(documentModel.AverageLevels[1] + 72)/72)); }
        }
        
        public ImageSource ImageSource
        {
            get
            {
                ImageSource imageSource = documentModel.ImageSource;

                return imageSource;
            }
        }

        public void WiggleVideoItem()
        {
            // Skips raising the event when nothing is subscribed.
            if(RequestWiggle != null)
            {
                RequestWiggle(this, new EventArgs());
            }
        }

        public void Dispose()
        {
            // Detaches from the current model so its events no longer reach this tile.
            // SuppressFinalize stops the finalizer from repeating the work.
            documentModel.PropertyChanged -= documentModel_PropertyChanged;
            documentModel.ImageSourceChanged -= documentModel_ImageSourceChanged;
            GC.SuppressFinalize(this);
        }
    }
}
