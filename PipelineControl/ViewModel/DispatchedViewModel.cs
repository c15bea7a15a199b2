using System;
using System.Threading;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Base for view models that are filled on worker threads: their property changes are raised
    /// on the application's dispatcher thread.
    /// </summary>
    public abstract class DispatchedViewModel : BaseViewModel, IDisposable
    {
        protected new void OnPropertyChanged(string propertyName)
        {
            var application = System.Windows.Application.Current;
            if (application == null || application.Dispatcher.CheckAccess())
            {
                base.OnPropertyChanged(propertyName);
            }
            else
            {
                application.Dispatcher.BeginInvoke((ThreadStart)(() => base.OnPropertyChanged(propertyName)));
            }
        }

        /// <summary>
        /// Override to release what the view model holds.
        /// </summary>
        protected virtual void OnDisposing()
        {
        }

        public void Dispose()
        {
            OnDisposing();
        }
    }
}
