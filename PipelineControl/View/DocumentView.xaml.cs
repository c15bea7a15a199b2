using System.Linq;
using System.Windows;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Base class for all the views associated with the Document.
    /// </summary>
    public abstract class DocumentView : BaseView
    {
        #region Member Data: DependencyProperties

        public static readonly DependencyProperty ErrorToDisplayProperty = DependencyProperty.Register("ErrorToDisplay", typeof(Obratia.Soa.Pipeline.ErrorEventArgs), typeof(DocumentView));

        #endregion

        #region Construction
        /// <summary>
        /// Every document view mirrors the view model's ErrorToDisplay, so setting it on the view
        /// model opens the popup.
        /// </summary>
        public DocumentView()
        {
            // bind to the ErrorToDisplay from the viewModel
            this.SetBinding(ErrorToDisplayProperty, new Binding("ErrorToDisplay"));
        }

        #endregion

        #region Properties
        #region Public

        public Obratia.Soa.Pipeline.ErrorEventArgs ErrorToDisplay
        {
            get { return (Obratia.Soa.Pipeline.ErrorEventArgs)GetValue(ErrorToDisplayProperty); }
            set { SetValue(ErrorToDisplayProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Hook notification so we know when the Error property changes.  Override this method to perform
        /// operations when any of our dependency properties change.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // determine if we have an error, if so, display a popup
            if (e.Property.Name == DocumentView.ErrorToDisplayProperty.Name)
            {
                Obratia.Soa.Pipeline.ErrorEventArgs args = e.NewValue as Obratia.Soa.Pipeline.ErrorEventArgs;

                // Clearing the error to null raises a change as well, and this check makes sure no
                // popup opens for it.
                if (args != null)
                {
                    DisplayErrorPopup(args.Error);
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Display a message box given message, caption, button and optional image. Override this method
        /// to display some UI indicating a Message Box containing three args: a string
        /// a caption (title), a display button, an image.  The UI should decide
        /// to block or not to block.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="info"></param>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            // Always returns true whatever the info, so derived views calling the base see every
            // dialog as handled.
            base.OnDisplayDialog(sender, info);

            MessageBoxArgs args = info as MessageBoxArgs;

            if (args != null)
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, args.Message, args.Caption, args.Button, args.Image);
            }

            return true;
        }

        protected override void OnErrorPopupDismissed()
        {
            // it is our vm responsibility to clear the error after we dismiss
            DocumentViewModel viewModel = this.DataContext as DocumentViewModel;
            if (viewModel != null)
            {
                // Clearing the error here lets the same error instance, set again later, register
                // as a change and show once more.
                viewModel.ErrorToDisplay = null;
            }
        }

        #endregion
        #endregion
    }
}
