using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.Diagnostics
{
    /// <summary>
    /// A text writer trace listener implementation that add the current date and time in each log entry.
    /// </summary>
    public class TextWriterTraceListenerWithTime : TextWriterTraceListener
    {
        /// <summary>
        /// The application directory.
        /// </summary>
        private static string appDirectory;

        /// <summary>
        /// The configuration data.
        /// </summary>
        private static TraceConfiguration configData;

        /// <summary>
        /// Static fields initializer.
        /// </summary>
        static TextWriterTraceListenerWithTime()
        {
            // The log folder sits under the per-user local application data folder. The static
            // constructor runs once per process, before the first listener is built.
            appDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Obratia\Pipeline Control";
            // The TraceConfiguration section must be declared in the configuration file. Otherwise
            // this is null and the default constructor fails when it reads the file name.
            configData =
                ConfigurationManager.GetSection("TraceConfiguration") as TraceConfiguration;
            // The folder has to exist before the log file path under it is used.
            if (!Directory.Exists(appDirectory))
            {
                Directory.CreateDirectory(appDirectory);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TextWriterTraceListenerWithTime()
            : base(new FileStreamWithBackup(
                appDirectory + @"\" + configData.LogFileName,
                configData.LogFileName,
                FileMode.Append,
                configData.MaxFileCount,
                configData.MaxFileSize))
        {
        }

        /// <summary>
        /// Writes a message to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener" /> class.
        /// </summary>
        /// <param name="message">A message to write.</param>
        /// <exception cref="ArgumentNullException">Referenced stream or text writer is null. </exception>
        public override void Write(string message)
        {
            // Every call gets its own stamp in local time, formatted by the current culture, so
            // several Write calls for one line give several stamps on that line. Calling base
            // rather than this keeps the stamp from being written twice.
            base.Write(DateTime.Now.ToString());
            base.Write(" ");
            base.Write(message);
        }

        /// <summary>
        /// Writes a message to the listener you create with the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class, followed by a line terminator.
        /// </summary>
        /// <param name="message">A message to write.</param>
        /// <exception cref="ArgumentNullException">Referenced stream or text writer is null. </exception>
        public override void WriteLine(string message)
        {
            // Only the stamp goes through base.Write. The line terminator comes from
            // base.WriteLine.
            base.Write(DateTime.Now.ToString());
            base.Write(" ");
            base.WriteLine(message);
        }
    }
}
