using System;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Event argument class for error events for engine.
  /// </summary>
  public class EngineErrorEventArgs : EngineEventArgs
  {
    /// <summary>
    /// Exception that caused the error.
    /// </summary>
    Exception exception;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public EngineErrorEventArgs() :
      base()
    {
    }

    /// <summary>
    /// Construct event arguments with state, operation, and exception objects.
    /// </summary>
    /// <param name="state">Engine state that caused event.</param>
    /// <param name="operation">Engine operation that caused event.</param>
    /// <param name="exception">Exception that triggered event.</param>
    public EngineErrorEventArgs(EngineState state, EngineOperation operation, Exception exception) :
      base(state, operation)
    {
      // The exception is stored as given and can be replaced through the setter.
      this.exception = exception;
    }

    /// <summary>
    /// Gets or sets the exception object.
    /// </summary>
    public Exception Exception
    {
      get
      {
        return exception;
      }
      set
      {
        exception = value;
      }
    }
  }
}
