/*
 * Holds the main window view model given at construction and hands it back unchanged through a
 * read-only property, keeping no other state.
 */
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    internal class TaskSelectionDocumentViewModel 
    {
        /// <summary>
        /// Set only by the constructor; a null argument is stored as is, so MainWindowViewModel
        /// then returns null.
        /// </summary>
        private MainWindowViewModel mainWindowViewModel;

        public TaskSelectionDocumentViewModel(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;
        }

        /// <summary>
        /// Reads always return null, and assignments are discarded.
        /// </summary>
        public Obratia.Soa.Pipeline.ErrorEventArgs ErrorToDisplay
        {
            get { return null; }
            set { }
        }

        public MainWindowViewModel MainWindowViewModel
        {
            get { return mainWindowViewModel; }
        }
    }
}
