using System;
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Represents a base class for View Models that perform background tasks.
    /// </summary>
    public abstract class BackgroundTaskViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Constructs a <see cref="BackgroundTaskViewModel"/>
        /// </summary>
        public BackgroundTaskViewModel()
        {
            // Progress reporting is switched on, but no handler for progress is attached here.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;

            // Both handlers are attached once per instance and detached in OnDisposing, so the
            // worker holds no reference to this view model after disposal.
            backgroundWorker.DoWork += new DoWorkEventHandler(OnBackgroundWorkerDoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnBackgroundWorkerRunWorkerCompleted);
        }

        /// <summary>
        /// Gets a value indicating whether the View Model is currently busy.
        /// </summary>
        public bool IsBusy
        {
            get { return backgroundWorker.IsBusy; }
        }

        /// <summary>
        /// Performs the specified task in the background.
        /// </summary>
        /// <param name="task">An action to execute in the background.</param>
        protected void StartBackgroundTask(Action<object> task)
        {
            // Runs the task with no completion callback; its result and any exception are dropped
            // once the worker finishes.
            StartBackgroundTask(task, null);
        }

        /// <summary>
        /// Performs the specified task in the background.  The responder is invoked
        /// upon completion of the task.
        /// </summary>
        /// <param name="task">An action to execute in the background.</param>
        /// <param name="responder">A method to invoke upon completion of the task.</param>
        protected void StartBackgroundTask(Action<object> task, Action<BackgroundTaskCompletedResult> responder)
        {
            // The reported parameter name is "action", not "task".
            if (task == null)
                throw new ArgumentNullException("action");

            // track our current task and our task responser.
            currentTask = task;
            taskResponder = responder;

            // start the task in the background.
            backgroundWorker.RunWorkerAsync();
            // Raised after RunWorkerAsync so that IsBusy already reads true when listeners react.
            OnInvokeIsBusyChanged();
        }

        /// <summary>
        /// Override point called whenever IsBusy may have changed, at start and at completion of a
        /// task.
        /// </summary>
        protected virtual void OnIsBusyChanged()
        {
        }

        /// <summary>
        /// Override to release extra resources; overrides should call the base so the worker is
        /// unhooked and disposed.
        /// </summary>
        protected virtual void OnDisposing()
        {
            backgroundWorker.DoWork -= new DoWorkEventHandler(OnBackgroundWorkerDoWork);
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnBackgroundWorkerRunWorkerCompleted);
            backgroundWorker.Dispose();
        }

        private void OnInvokeIsBusyChanged()
        {
            OnPropertyChanged("IsBusy");
            OnIsBusyChanged();
        }

        /// <summary>
        /// Runs on a worker thread. DoWorkEventArgs.Result is never set here, so the result passed
        /// to the responder is null unless the task somehow sets it.
        /// </summary>
        void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is always null, because RunWorkerAsync is called without one.
            currentTask(e.Argument);
        }

        /// <summary>
        /// Runs on the thread that started the worker when it has a synchronization context, such
        /// as the WPF dispatcher, so the responder may touch the UI.
        /// </summary>
        void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Exception error = e.Error;
            Object result = null;
            // The result is passed on only for a run that succeeded and was not cancelled; reading
            // e.Result after an error would throw.
            if ((error == null) && (!e.Cancelled))
            {
                result = e.Result;
            }

            // Cleared before the responder runs, so the responder may start another task.
            currentTask = null;
            if (taskResponder != null)
            {
                // create a response.
                BackgroundTaskCompletedResult taskCompletedResult = new BackgroundTaskCompletedResult(result, error);

                // let the subscriber know the task has completed.
                Action<BackgroundTaskCompletedResult> responder = taskResponder;
                // Cleared before the call, so a responder that starts a new task with its own
                // responder keeps that responder.
                taskResponder = null;
                responder(taskCompletedResult);
            }
            // Raised last, after the responder has seen the outcome.
            OnInvokeIsBusyChanged();
        }

        private readonly BackgroundWorker backgroundWorker;
        private Action<Object> currentTask;
        private Action<BackgroundTaskCompletedResult> taskResponder;

        #region IDisposable Members

        /// <summary>
        /// No finalizer is declared in this class, so SuppressFinalize matters only for subclasses
        /// that add one.
        /// </summary>
        public void Dispose()
        {
            OnDisposing();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
