/*
 * Runs one file copy on a BackgroundWorker. The constructor checks that the source file and the
 * target directory exist, the caller then sets FileExistsAction and AppendDateAndTime, and
 * AsyncAvidMxfCopyFile starts the work. On the worker thread the target name is built from the
 * source name, and a FileCopier performs the copy under the chosen collision rule; copy failures
 * are only traced. Handlers are attached for each run and detached on completion or in Dispose.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;

	class AvidMxfCopyFileAction : IDisposable
	{
		string fileToCopyFullPath;
		string directoryToCopyTo;
		FileAlreadyExistsAction fileExistsAction;
		bool appendDateAndTime;
		BackgroundWorker worker;

		internal AvidMxfCopyFileAction(string fileToCopyFullPath, string directoryToCopyTo)
		{
			Trace.WriteLineIf(AvidMxfCopyFileAddin.TraceVerbose, "AvidMxfCopyFileAddIn: constructing AvidMxfCopyFileAction");

			Exception exception = null;

			// Every check runs, so when several fail, the exception from the last failing check is
			// thrown; a null or empty source also fails the File.Exists check.
			if (string.IsNullOrEmpty(fileToCopyFullPath) || string.IsNullOrEmpty(directoryToCopyTo))
			{
				exception = new ArgumentException(string.Format("Path of file to copy cannot be null or empty! Path: {0}", fileToCopyFullPath));
			}

			if (!File.Exists(fileToCopyFullPath))
			{
				exception = new ArgumentException(string.Format("Path of file to copy does not exist! Path: {0}", fileToCopyFullPath));
			}

			if (!Directory.Exists(directoryToCopyTo))
			{
				exception = new ArgumentException(string.Format("Directory to copy to does not exist! Directory: {0}", directoryToCopyTo));
			}

			if (exception != null)
			{
				Trace.WriteLineIf(AvidMxfCopyFileAddin.TraceError, string.Format("AvidMxfCopyFileAddin Error: {0}", exception.Message));
				throw exception;
			}
			this.fileToCopyFullPath = fileToCopyFullPath;
			this.directoryToCopyTo = directoryToCopyTo;

			this.worker = new BackgroundWorker();
		}

		~AvidMxfCopyFileAction()
		{
			Dispose();
		}

		public FileAlreadyExistsAction FileExistsAction
		{
			get { return this.fileExistsAction; }
			set { this.fileExistsAction = value; }
		}

		public bool AppendDateAndTime
		{
			get { return this.appendDateAndTime; }
			set { this.appendDateAndTime = value; }
		}

		/// <summary>
		/// A call made while a copy is running is ignored, not queued. Handlers added here are
		/// removed in OnAvidMxfCopyFileCompleted, so sequential runs do not accumulate them.
		/// </summary>
		public void AsyncAvidMxfCopyFile()
		{
			if (!this.worker.IsBusy)
			{
				this.worker.DoWork += new DoWorkEventHandler(OnAvidMxfCopyFile);
				this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnAvidMxfCopyFileCompleted);
				this.worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. Exceptions from the copy itself are traced and swallowed,
		/// while exceptions from building the path or the FileCopier reach RunWorkerCompleted as
		/// its Error.
		/// </summary>
		void OnAvidMxfCopyFile(object sender, DoWorkEventArgs e)
		{
			string targetFullPath = MakeCopyPath();
			FileCopier copier = new FileCopier(this.fileToCopyFullPath, targetFullPath);
			copier.FileExistsAction = FileExistsAction;
			try
			{
				copier.AvidMxfCopyFile();
			}
			catch (Exception exception)
			{
				Trace.WriteLineIf(AvidMxfCopyFileAddin.TraceError, string.Format("AvidMxfCopyFileAddIn Error: {0}", exception.Message));
			}
		}

		void OnAvidMxfCopyFileCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.worker.DoWork -= new DoWorkEventHandler(OnAvidMxfCopyFile);
			this.worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnAvidMxfCopyFileCompleted);
		}

		/// <summary>
		/// With AppendDateAndTime set, a local timestamp goes before the extension, so clip.mxf
		/// becomes clip-&lt;yyyy-MM-dd H-mm-ss&gt;.mxf; otherwise the source name is kept. Two
		/// copies made within the same second get the same name.
		/// </summary>
		string MakeCopyPath()
		{
			string fileNameOnly = Path.GetFileName(this.fileToCopyFullPath);

			if (AppendDateAndTime)
			{
				string dateTimeString = DateTime.Now.ToString("yyyy-MM-dd H-mm-ss");
				fileNameOnly = Path.GetFileNameWithoutExtension(this.fileToCopyFullPath) + "-" + dateTimeString + Path.GetExtension(this.fileToCopyFullPath);
			}
			return Path.Combine(this.directoryToCopyTo, fileNameOnly);
		}

		public void Dispose()
		{
			if (this.worker != null)
			{
				this.worker.DoWork -= OnAvidMxfCopyFile;
				this.worker.RunWorkerCompleted -= OnAvidMxfCopyFileCompleted;
				this.worker.Dispose();
			}
		}
	}
}
