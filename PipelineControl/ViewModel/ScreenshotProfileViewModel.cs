/*
 * Captures the on-screen pixels of the application's main window into a frozen WPF BitmapSource
 * and offers it as a timestamped PNG output file. The constructor queues the first capture on the
 * application dispatcher at Background priority, and RefreshScreenshotCommand repeats it on
 * demand. RefreshScreenshot reads the window rectangle through User32, copies that screen area
 * into a GDI+ bitmap, converts it through an HBITMAP into a BitmapSource, then frees the GDI
 * handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class ScreenshotProfileViewModel : MainSupportInfoProfileViewModel
    {
        private BitmapSource screenshot;

        private System.Windows.Input.ICommand refreshScreenshot;

        public ScreenshotProfileViewModel()
        {
            // BeginInvoke returns at once. The capture runs later on the dispatcher's thread,
            // where Application.Current.MainWindow can be read.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new ThreadStart(() => this.RefreshScreenshot()),
                DispatcherPriority.Background,
                null);
        }

        public BitmapSource Screenshot
        {
            get
            {
                return screenshot;
            }

            set
            {
                if (this.screenshot != value)
                {
                    screenshot = value;
                    // A frozen Freezable cannot change afterwards and can be read from threads
                    // other than the one that created it.
                    if (!screenshot.IsFrozen)
                    {
                        screenshot.Freeze();
                    }
                    OnPropertyChanged("Screenshot");
                }
            }
        }

        public System.Windows.Input.ICommand RefreshScreenshotCommand
        {
            get
            {
                // The command is created on first access, and the same instance is returned on
                // every later access.
                if (refreshScreenshot == null)
                {
                    this.refreshScreenshot = new RelayCommand((param) => RefreshScreenshot());
                }

                return refreshScreenshot;
            }
        }

        public override string Header
        {
            get { return "Screenshot"; }
        }

        public override void GetOutputFiles(out Dictionary<string, Stream> outputFiles)
        {
            outputFiles = new Dictionary<string, Stream>();

            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(Screenshot));

            var stream = new MemoryStream();
            pngEncoder.Save(stream);

            // "yyyyMMddHHmmss" gives a 14-digit local timestamp, so two calls within the same
            // second produce the same file name.
            outputFiles.Add("Screenshot-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png", stream);
        }

        private void RefreshScreenshot()
        {
            var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow);

            var window = windowInteropHelper.Handle;
            // A failed GetWindowDC is only traced, and the capture continues.
            var hdc = Application.Interop.User32.GetWindowDC(window);
            if (hdc == IntPtr.Zero)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, "Failed to get handle of the window's device context");
            }

            var winInfo = new Application.Interop.WINDOWINFO();
            bool rc = Application.Interop.User32.GetWindowInfo(window, out winInfo);
            // A failed GetWindowInfo is only traced, and winInfo keeps whatever the call left in
            // it.
            if (!rc)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, "Failed to get window info");
            }

            // rcWindow is the outer window rectangle in screen coordinates, including the frame.
            // For example, left 100 and right 900 give a width of 800.
            var screenshot = new Bitmap(
                winInfo.rcWindow.right - winInfo.rcWindow.left,
                winInfo.rcWindow.bottom - winInfo.rcWindow.top);
            var screenShotGraphics = Graphics.FromImage(screenshot);

            // CopyFromScreen copies whatever is visible on screen in that rectangle, so any window
            // overlapping the main window appears in the image.
            screenShotGraphics.CopyFromScreen(
                winInfo.rcWindow.left,
                winInfo.rcWindow.top,
                0,
                0,
                new System.Drawing.Size(
                    winInfo.rcWindow.right - winInfo.rcWindow.left,
                    winInfo.rcWindow.bottom - winInfo.rcWindow.top));

            // GetHbitmap creates a GDI bitmap owned by the caller. The finally block deletes it
            // even if the conversion throws.
            var hBitmap = screenshot.GetHbitmap();
            try
            {
                Screenshot = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                Obratia.Soa.Interop.Gdi32.DeleteObject(hBitmap);
            }

            // The converted BitmapSource holds its own pixel copy, since the HBITMAP it came from
            // is already deleted, so the GDI+ bitmap can be disposed here.
            screenshot.Dispose();
        }
    }
}
