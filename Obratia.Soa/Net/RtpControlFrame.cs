namespace Obratia.Soa.Net {

	/// <summary>
	/// Marked non-CLS-compliant because the constructor takes a ushort sequence number.
	/// </summary>
	[System.CLSCompliant(false)]
	public class RtpControlFrame : RtpApplicationFrame {

		public RtpControlFrame(RtpProfile profile, ushort sequence)
			: base(profile) { SequenceNumber = sequence; }

		/// Overridden to return the media type of the <c>RtpProfile</c> 
		/// object passed to the constructor.
		public override SdpMediaType MediaType {
			get {
				// The media type always comes from the profile passed to the constructor, never
				// from the frame itself.
				return Profile.MediaType;
			}
		}

	}
}
