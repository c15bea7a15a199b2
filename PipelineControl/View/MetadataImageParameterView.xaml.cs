/*
 * Shows an image-valued Parameter as a picture, with a copy in the element named ToolTip, and lets
 * the user replace it from a file. The constructor binds the name, and binds the Parameter's
 * System.Drawing image to both WPF Image controls through a private converter. The DataContext
 * handler remembers the Parameter so that the Browse handler can assign a newly loaded image to
 * its Value. A small IWin32Window wrapper lets the Windows Forms file dialog be owned by the WPF
 * window that holds this control.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.Forms.MessageBox;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for MetadataImageParameterView.xaml
    /// </summary>
    public partial class MetadataImageParameterView : UserControl
    {
        private Parameter parameter;

        public MetadataImageParameterView()
        {
            InitializeComponent();
            ParameterName.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            // OneWay because the converter cannot convert back, so new images reach the Parameter
            // only through the Browse handler. One Binding object serves both targets, and each
            // SetBinding gets its own expression, so the converter runs once per target.
            Binding imageBinding = new Binding("Value")
            {
                Mode = BindingMode.OneWay,
                Converter = new WinFormsImageToWpfImageConverter()
            };
            Value.SetBinding(Image.SourceProperty, imageBinding);
            ToolTip.SetBinding(Image.SourceProperty, imageBinding);
            DataContextChanged += OnDataContextChanged;
            Browse.Click += OnBrowseClick;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Parameter item = DataContext as Parameter;
            if (item != null)
            {
                // A DataContext that is not a Parameter leaves the previously stored one in place.
                parameter = item;
            }
        }

        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = Utilities.CreateImageSelectionDialog("Select Image File");

            // Win32Window's constructor throws ArgumentNullException if no ancestor Window is
            // found.
            System.Windows.Window topLevelWindow = Utilities.FindParentControlOfType(this, typeof(System.Windows.Window)) as System.Windows.Window;
            if (fileDialog.ShowDialog(new Win32Window(topLevelWindow)) == System.Windows.Forms.DialogResult.OK)
            {
                // The Parameter holds the System.Drawing.Image itself, and only the bindings
                // convert it for display.
                System.Drawing.Image img = System.Drawing.Image.FromFile(fileDialog.FileName);
                parameter.Value = img;
            }
        }

        private class WinFormsImageToWpfImageConverter:IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var image = value as System.Drawing.Image;
                var converted = Utilities.ConvertImageToBitmap(image);
                // Freezing makes the bitmap read-only so WPF can share it. A null result skips
                // Freeze and is returned as is, which leaves the Image empty.
                converted?.Freeze();
                return converted;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Win32Window class to wrap WPF windows for use as the owner of a Windows Forms dialog
        /// </summary>
        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Win32Window"/> class.
            /// </summary>
            /// <exception cref="ArgumentNullException">windowToWrap is a nullreference.</exception>
            public Win32Window(System.Windows.Window windowToWrap)
            {
                if (windowToWrap == null)
                {
                    throw new ArgumentNullException("windowToWrap");
                }

                var wndHelper = new WindowInteropHelper(windowToWrap);
                // The handle is read when the dialog is about to open. WindowInteropHelper gives
                // IntPtr.Zero for a window whose native handle does not exist yet.
                this.handle = wndHelper.Handle;
            }

            /// <summary>
            /// Gets the handle.
            /// </summary>
            /// <value>The handle.</value>
            public IntPtr Handle
            {
                get
                {
                    return this.handle;
                }
            }

            private readonly IntPtr handle;
        }
    }
}
