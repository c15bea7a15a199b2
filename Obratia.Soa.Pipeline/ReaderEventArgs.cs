/*
 * Event arguments that name the reader that raised an open, close, progress or error event; the
 * clip's session receives them through the Reader event methods.
 */
using System;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Base for reader events; the reader reference is settable after construction.
  /// </summary>
  public class ReaderEventArgs : EngineEventArgs
  {
    private Reader reader;

    public ReaderEventArgs(Reader reader)
    {
      this.reader = reader;
    }

    public Reader Reader
    {
      get { return reader; }
      // Settable because Reader.OnSessionEvent overwrites it with itself before forwarding to the
      // clip.
      set { reader = value; }
    }
  }

  public class ReaderOpenEventArgs : ReaderEventArgs
  {
    public ReaderOpenEventArgs(Reader reader) : base(reader)
    {}
  }

  public class ReaderCloseEventArgs : ReaderEventArgs
  {
    public ReaderCloseEventArgs(Reader reader) : base(reader)
    {}
  }

  public class ReaderProgressEventArgs : ReaderEventArgs
  {
    private long progress;

    public ReaderProgressEventArgs(Reader reader, long progress) : base(reader)
    {
      this.progress = progress;
    }

    /// <summary>
    /// SanReaderStream reports its logical read position here, not the file handle's position or a
    /// byte count.
    /// </summary>
    public long Progress
    {
      get { return progress; }
      set { progress = value; }
    }
  }

  public class ReaderErrorEventArgs : ReaderEventArgs
  {
    private Exception exception;

    public ReaderErrorEventArgs(Reader reader, Exception exception) : base(reader)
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
