using System.Diagnostics;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines an abstract media capture engine.
  /// </summary>
  public abstract class CaptureEngine : Engine
  {
    /// <summary>
    /// Construct a base capture engine.
    /// </summary>
    public CaptureEngine() :
      base()
    {
      // Each stream is created with 200 as its second argument.
      video = new Stream<Soa.Net.RtpVideoFrame>(this, 200);
      audio = new Stream<Soa.Net.RtpAudioFrame>(this, 200);
      application = new Stream<Soa.Net.RtpApplicationFrame>(this, 200);
    }

    /// <summary>
    /// Switch the current capture on.
    /// </summary>
    public abstract void StartCapture();
  }
}
