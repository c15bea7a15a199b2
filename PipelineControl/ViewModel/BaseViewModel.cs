/*
 * Base for view models: it raises property-change notifications and lets a view model ask its view
 * to close, refresh or show a dialog through events. Each raise does nothing when no handler is
 * subscribed.
 */
using System;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected class GarbageCollectionTester
        {
            private string name;

            public GarbageCollectionTester(string name)
            {
                this.name = name;
            }

            ~GarbageCollectionTester()
            {
            }
        }

        #region DataMember
        private ICommand displayDialogCommand;
        #endregion DataMember

        #region Associate Events
        public event DisplayDialogHandler DisplayDialog;
        public event EventHandler RequestClose;
        public event EventHandler RequestUIUpdate;
        #endregion Associate Events

        #region InternalMemberAccessor
        public ICommand DisplayDialogCommand
        {
            // The command is created on first access and cached. Executing it ignores its
            // parameter and fires DisplayDialog with null info.
            get { return displayDialogCommand ?? (displayDialogCommand = new RelayCommand(param => FireDisplayDialog(null))); }
        }
        #endregion InternalMemberAccessor

        #region Event launch-pad
        protected void FireRequestClose()
        {
            if (RequestClose != null)
                RequestClose(this, new EventArgs());
        }
        protected void FireRequestUIUpdate()
        {
            if (RequestUIUpdate != null)
                RequestUIUpdate(this, new EventArgs());
        }
        /// <summary>
        /// Returns false when nobody subscribed. With several handlers, the result is the return
        /// value of the last one invoked.
        /// </summary>
        public bool FireDisplayDialog(object info)
        {
            return DisplayDialog != null && DisplayDialog(this, info);
        }
        #endregion Event launch-pad

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged on the calling thread, passing these args unchanged.
        /// </summary>
        public void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, args);
        }
        public void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged members
    }
}
