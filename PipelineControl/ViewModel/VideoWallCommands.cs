/*
 * Defines the four routed UI commands that the video wall uses to activate or deactivate a channel
 * and to start or stop clip capture. Each command is created once in a static readonly field and
 * exposed through a getter. Bindings and handlers therefore all refer to the same instance, with
 * VideoWallCommands as the owner type.
 */
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public static class VideoWallCommands
    {
        public static RoutedUICommand ActivateWallItem
        {
            get { return activateWallItem; }
        }

        public static RoutedUICommand DeactivateWallItem
        {
            get { return deactivateWallItem; }
        }

        public static RoutedUICommand StartCapture
        {
            get { return startCapture; }
        }

        public static RoutedUICommand StopCapture
        {
            get { return stopCapture; }
        }

        /// <summary>
        /// The first argument is the text shown to users, the second is the command name, and the
        /// third is the owning type.
        /// </summary>
        private static readonly RoutedUICommand activateWallItem = new RoutedUICommand("Activate the channel", "Activate", typeof(VideoWallCommands));
        private static readonly RoutedUICommand deactivateWallItem = new RoutedUICommand("Deactivate the channel", "Deactivate", typeof(VideoWallCommands));

        private static readonly RoutedUICommand startCapture = new RoutedUICommand("Start capturing clips", "Start Capture", typeof(VideoWallCommands));
        private static readonly RoutedUICommand stopCapture = new RoutedUICommand("Stop capturing clips", "Stop Capture", typeof(VideoWallCommands));
   }
}
