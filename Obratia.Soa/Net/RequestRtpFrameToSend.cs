using System;

namespace Obratia.Soa.Net {

	/// <summary>
	/// Method invoked from <c>RtpSender</c> to return a <c>RtpFrame</c> object for one of
	/// control, retransmission or retransmission-ack functions.
	/// </summary>
	[System.CLSCompliant(false)]
	public delegate RtpFrame RequestRtpFrameToSend(RtpFrame control);

}
