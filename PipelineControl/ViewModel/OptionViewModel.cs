/*
 * Wraps a value with a display name and an optional parent collection as one selectable list
 * entry. Value, name and parent are fixed at construction; only IsSelected can change, and it
 * raises PropertyChanged solely when the flag actually flips.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class OptionViewModel<TValue> : INotifyPropertyChanged
    {
            public OptionViewModel(TValue value, string friendlyName)
            : this(value, friendlyName, null)
        {
        }

            public OptionViewModel(TValue value, string friendlyName, IEnumerable parent)
        {
            this.value = value;
            this.friendlyName = friendlyName;
            this.parent = parent;
        }

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public TValue Value
        {
            get { return value; }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Repeated sets with an unchanged flag produce no notification.
                if (isSelected != value)
                {
                    isSelected = value;
                    FirePropertyChanged(new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }

        /// <summary>
        /// Null when the two-argument constructor was used.
        /// </summary>
        public IEnumerable Parent
        {
            get { return parent; }
        }

        private bool isSelected = false;
        private TValue value;
        private string friendlyName;
        private IEnumerable parent;

        #region INotifyPropertyChanged Members

        private void FirePropertyChanged(PropertyChangedEventArgs args)
        {
            // With no listeners the event field is null, so the check avoids calling a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
