/*
 * Declares a callback type that receives one RtpFrame and returns nothing.
 */
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  public delegate void EngineFrameHandler(RtpFrame frame);
}
