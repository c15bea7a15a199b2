/*
 * Feeds SDP text as ASCII bytes to SdpDocument.Read, then looks up media sections by type and
 * reads each attribute's value after its colon.
 */
using System.Text;
using Obratia.Soa.Net;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class SdpDocumentTests
    {
        [Fact]
        public void DescribeReplyGivesEachMediaSectionWithItsAttributes()
        {
            string sdp = "v=0\r\ns=Pipeline\r\nm=video 0 RTP/AVP 96\r\na=control:trackID=1\r\na=rtpmap:96 x-raw/90000\r\n" +
                "m=audio 0 RTP/AVP 97\r\na=control:trackID=2\r\n";
            SdpDocument document = new SdpDocument();
            document.Read(Encoding.ASCII.GetBytes(sdp));

            Assert.Equal(2, document.MediaCount);
            Assert.Equal("trackID=1", document.GetMediaSection(SdpMediaType.Video).GetAttributeValue("control"));
            Assert.Equal("trackID=2", document.GetMediaSection(SdpMediaType.Audio).GetAttributeValue("control"));
            // A media type with no m= line gives null rather than an exception.
            Assert.Null(document.GetMediaSection(SdpMediaType.Application));
        }

        [Fact]
        public void TrailingBlankLineIsRead()
        {
            SdpDocument document = new SdpDocument();
            // The blank line after the last attribute must not stop or spoil parsing of the
            // section before it.
            document.Read(Encoding.ASCII.GetBytes("v=0\r\nm=video 0 RTP/AVP 96\r\na=control:video\r\n\r\n"));

            Assert.Equal("video", document.GetMediaSection(SdpMediaType.Video).GetAttributeValue("control"));
        }
    }
}
