using System.Windows;
using System.Windows.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Video wall item has been dropped on a Missing Item graphic (indicating the file was no longer available)
    /// as opposed to a validated item.
    /// </summary>
    public class UpdateVideoItemDocumentArgs : RoutedEventArgs
    {
        /// <summary>
        /// Raised through VideoWallitemMissingView's routed event; carries the item that received
        /// the drop and the path of the dropped file.
        /// </summary>
        public UpdateVideoItemDocumentArgs(VideoWallItemViewModel videoItem, string filePath) :
            base(VideoWallitemMissingView.UpdateVideoItemDocumentEvent)
        {
            VideoItem = videoItem;
            FilePath = filePath;
        }

        public VideoWallItemViewModel VideoItem
        {
            get;
            // Both values are set only by the constructor.
            private set;
        }
        public string FilePath
        {
            get;
            private set;
        }
    }
}
