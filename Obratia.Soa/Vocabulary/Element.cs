/*
 * Supplies the PropertyChanged event that vocabulary classes raise through OnPropertyChanged after
 * storing a new property value.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Root of the vocabulary object model: raises PropertyChanged for every property change.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Element : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed on another thread after the null check
            // cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
