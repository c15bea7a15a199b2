/*
 * Callbacks for receiving an RTP frame and for producing one to send.
 */
namespace Obratia.Soa.Net {
    using System;
    using System.Security;

    [CLSCompliant(false)]
    public delegate void RtpFrameReceived(RtpFrame frame);
    [CLSCompliant(false)]
    public delegate RtpFrame RtpSendFrame(RtpFrame control);
}
