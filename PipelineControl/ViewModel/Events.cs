/*
 * Event argument types through which a view model asks its view for user input. FileDialogArgs
 * carries a default extension and a filter for a file dialog and has a settable property for the
 * chosen path. YesNoArgs carries a settable answer to a yes/no question.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class FileDialogArgs : EventArgs
    {
        private string defaultExt = string.Empty;
        private string filter = "All files (*.*)|*.*";

        public FileDialogArgs(string defaultExt, string filter)
        {
            DefaultExt = defaultExt;
            Filter = filter;
        }
     
        public bool AddExtension { get; set; }

        public string DefaultExt
        {
            get { return defaultExt; }
            private set { defaultExt = value; }
        }

        public string Filter
        {
            get { return filter; }
            private set { filter = value; }
        }

        /// <summary>
        /// Public setter so the event handler can store the chosen path for the raiser to read back
        /// after the event.
        /// </summary>
        public string FilePathToChosen { get; set; }
    }

    public class YesNoArgs : EventArgs
    {
        public YesNoArgs()
        {
        }

        public bool Yes { get; set; }
    }
}
