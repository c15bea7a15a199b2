using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Obratia.Soa.Application
{
    /// <summary>
    /// Helpers shared by the controls and the views.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Walks up the visual tree (the logical tree where there is no visual parent) and returns
        /// the first ancestor of the given type, or null.
        /// </summary>
        public static DependencyObject FindParentControlOfType(DependencyObject child, Type type)
        {
            DependencyObject parent = child;
            while (parent != null)
            {
                DependencyObject next = (parent is Visual) ? VisualTreeHelper.GetParent(parent) : null;
                parent = next ?? LogicalTreeHelper.GetParent(parent);
                if (parent != null && type.IsInstanceOfType(parent))
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// An open-file dialog for a single image file.
        /// </summary>
        public static System.Windows.Forms.OpenFileDialog CreateImageSelectionDialog(string title)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = title;
            dialog.Filter = "Image Files (*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff)|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|All Files (*.*)|*.*";
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;
            return dialog;
        }

        /// <summary>
        /// Converts a System.Drawing image to a WPF bitmap (through PNG); null gives null.
        /// </summary>
        public static BitmapSource ConvertImageToBitmap(System.Drawing.Image image)
        {
            if (image == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
