/*
 * Defines the event argument types for a Writer's lifecycle. The base type holds the Writer, the
 * open and close variants add nothing to it, the progress variant adds a count and a cancel flag,
 * and the error variant carries an Exception. Every property has a setter, so a handler can
 * replace any value it receives.
 */
using System;

namespace Obratia.Soa.Pipeline
{
  public class WriterEventArgs : EngineEventArgs
  {
    private Writer writer;

    public WriterEventArgs(Writer writer)
    {
      this.writer = writer;
    }

    public Writer Writer
    {
      get { return writer; }
      set { writer = value; }
    }
  }

  public class WriterOpenEventArgs : WriterEventArgs
  {
    public WriterOpenEventArgs(Writer writer) : base(writer)
    {}
  }

  public class WriterCloseEventArgs : WriterEventArgs
  {
    public WriterCloseEventArgs(Writer writer) : base(writer)
    {}
  }

  public class WriterProgressEventArgs : WriterEventArgs
  {
    private long progress;
    /// <summary>
    /// Defaults to false because the constructor never sets it, so only a caller of the Cancel
    /// setter can raise it.
    /// </summary>
    private bool cancel;

    public WriterProgressEventArgs(Writer writer, long progress) : base(writer)
    {
      this.progress = progress;
    }

    public long Progress
    {
      get { return progress; }
      set { progress = value; }
    }

    public bool Cancel
    {
      get { return cancel; }
      set { cancel = value; }
    }
  }

  public class WriterErrorEventArgs : WriterEventArgs
  {
    private Exception exception;

    public WriterErrorEventArgs(Writer writer, Exception exception) : base(writer)
    {
      this.exception = exception;
    }

    public Exception Exception
    {
      get { return exception; }
      set { exception = value; }
    }
  }
}
