/*
 * Two plain argument holders: one carries a changeable flag asking for forced deactivation, the
 * other a fixed set of WPF message box text, caption, icon and buttons.
 */
using System.Windows;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class RequestDeactivationArg
    {
        /// <summary>
        /// Defaults to false until the setter runs, so deactivation is not forced unless asked for.
        /// </summary>
        bool forceDeactivation;

        public RequestDeactivationArg()
        {
        }

        public bool ForceDeactivation
        {
            get { return forceDeactivation; }
            set { forceDeactivation = value; }
        }
    }

    public class MessageBoxArgs
    {
        readonly string message;
        readonly string caption;
        readonly MessageBoxImage image;
        readonly MessageBoxButton button;

        /// <summary>
        /// Values are stored as given, without null checks, and cannot change afterwards.
        /// </summary>
        public MessageBoxArgs(string message, string caption, MessageBoxImage image, MessageBoxButton button)
        {
            this.message = message;
            this.caption = caption;
            this.image = image;
            this.button = button;
        }

        public string Message { get { return message; } }
        public string Caption { get { return caption; } }
        public MessageBoxImage Image { get { return image; } }
        public MessageBoxButton Button { get { return button; } }
    }
}
