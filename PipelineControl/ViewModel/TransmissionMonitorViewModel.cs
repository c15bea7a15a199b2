/*
 * Keeps a list of view models in step with the receiver model's Documents collection, one
 * TransmissionDocumentViewModel per received document. The list starts empty and is filled only
 * from later Add notifications. Remove notifications drop the view models whose document is the
 * same instance. Each change raises TransmissionDocumentViewModels, and Enabled controls whether
 * the display is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;


using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TransmissionMonitorViewModel : ViewModel.BaseViewModel, IDisposable
    {
        private TransmissionReceiverModel transmissionReceiverModel;
        private DisposableCollectionView<TransmissionDocumentViewModel> transmissionDocumentViewModels;

        public TransmissionMonitorViewModel(TransmissionReceiverModel transmissionReceiverModel)
        {
            this.transmissionReceiverModel = transmissionReceiverModel;

            this.transmissionReceiverModel.Documents.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(Documents_CollectionChanged);

            ObservableCollection<TransmissionDocumentViewModel> viewModels =
                new ObservableCollection<TransmissionDocumentViewModel>();

            // The ObservableCollection is held only as the view's SourceCollection, and the change
            // handler casts it back from there.
            transmissionDocumentViewModels =
                new DisposableCollectionView<TransmissionDocumentViewModel>(viewModels);
        }

        void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var viewModels =
                transmissionDocumentViewModels.SourceCollection as ObservableCollection<TransmissionDocumentViewModel>;

            // Only Add and Remove are mirrored. For other actions the list is left as it is,
            // though the property change is still raised.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (TransmissionDocument document in e.NewItems)
                {
                    viewModels.Add(new TransmissionDocumentViewModel(document));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (TransmissionDocument document in e.OldItems)
                {
                    ObservableCollection<TransmissionDocumentViewModel> removeViewModels 
                        = new ObservableCollection<TransmissionDocumentViewModel>();

                    // Matches are copied out first because removing from viewModels while the
                    // Where query enumerates it would throw InvalidOperationException.
                    foreach (var documentViewModel in viewModels.Where(p => p.TransmissionDocument == document))
                    {
                        removeViewModels.Add(documentViewModel);
                    }

                    foreach (var viewModel in removeViewModels)
                    {
                        viewModels.Remove(viewModel);
                    }
                }
            }

            OnPropertyChanged(new PropertyChangedEventArgs("TransmissionDocumentViewModels"));
        }

        ~TransmissionMonitorViewModel()
        {
            Dispose();
        }

        public System.Collections.IEnumerable TransmissionDocumentViewModels
        {
            get
            {
                return transmissionDocumentViewModels.SourceCollection;
            }
        }

        /// <summary>
        /// Sets the visibility the display based on whether the System/TransmissionReceiver/Enabled option is set
        /// </summary>
        public System.Windows.Visibility Visibility
        {
            get
            {
                // When disabled, the display is collapsed, so it takes no layout space rather than
                // only being hidden.
                if (!Enabled)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// This is bound to the System/TransmissionReceiver/Enabled option
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enableTransmissionMonitor;
            }
            set
            {
                // There is no equality check, so every set raises both Enabled and Visibility.
                enableTransmissionMonitor = value;

                OnPropertyChanged(new PropertyChangedEventArgs("Enabled"));
                OnPropertyChanged(new PropertyChangedEventArgs("Visibility"));
            }
        }

        private bool enableTransmissionMonitor = false;

        /// <summary>
        /// Information text for the transmission receiver
        /// </summary>
        public string Info
        {
            get
            {
                return "";
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
