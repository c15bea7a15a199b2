using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;


namespace Obratia.Soa.Net
{
	public class RtspWebResponse : WebResponse
	{
		private string method;
 		private Uri uri;
 		private TcpClient client;
  		private Stream stream;
    	private Version version;
    	private HttpStatusCode code;
    	private string message;
		private WebHeaderCollection headers = new WebHeaderCollection();
 	
 		public RtspWebResponse(string method, Uri uri, TcpClient client)
 		{
 			this.method = method;
 			this.uri = uri;
 			this.client = client;
		}

#region WebResponse

		public override long ContentLength
		{
			get
			{
				string value = headers[HttpRequestHeader.ContentLength];
				if (value == null || value.Length == 0)
				{
					return -1;
				}
				return Convert.ToInt64(value);
			}

			set
			{
				headers[HttpRequestHeader.ContentLength] = Convert.ToString(value);
			}
		}
  
    	public override string ContentType
    	{
    		get
    		{
    			string value = headers[HttpRequestHeader.ContentType];
    			if (value == null)
    			{
    				return string.Empty;
				}
				return value;
			}
    		
    		set
    		{
    			headers[HttpRequestHeader.ContentType] = value;
			}
		}

		public override Uri ResponseUri
		{
			get
			{
				return uri;
			}
		}

    	public override Stream GetResponseStream()
    	{
    		Read();
    		return stream;
		}

		public override void Close()
		{
			client.Close();
		}

#endregion

		public string Method
		{
			get
			{
				return method;
			}
		}
		
		public Version ProtocolVersion
		{
			get
			{
				return version;
			}
		}

		public HttpStatusCode StatusCode
		{
			get
			{
				return code;
			}
		}

		public string StatusMessage
		{
			get
			{
				return message;
			}
		}

    	public string GetResponseHeader(string name)
    	{
    		return headers[name];
		}

    	public WebHeader GetWebHeader(string name)
    	{
    		string value = headers[name];
    		if (value == null)
    		{
    			return null;
			}

			return new WebHeader(name, value);
		}

		public SdpDocument GetSdpDocument()
		{
			Stream s = GetResponseStream();
			if (!ContentType.Equals("application/sdp", StringComparison.InvariantCultureIgnoreCase))
			{
				return null;
			}
            long length = ContentLength;
            byte[] chunk = new byte[Math.Min(length, 8192)];
            MemoryStream content = new MemoryStream();
			while (content.Length < length)
			{
                int n = s.Read(chunk, 0, (int)Math.Min(chunk.Length, length - content.Length));
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                content.Write(chunk, 0, n);
            }
            byte[] buffer = content.ToArray();
#if TRACE
			Trace.WriteLineIf(Namespace.TraceVerbose, "RtspWebResponse.GetSdpDocument:");
			Trace.WriteLineIf(Namespace.TraceVerbose, Encoding.ASCII.GetString(buffer));
#endif
            SdpDocument document = new SdpDocument();
            document.Read(buffer);
            return document;
		}

 		protected internal string ReadLine()
 		{
 			if (stream == null)
 			{
 				return null;
			}

			byte[] buffer = new byte[16 * 1024];
            int position = 0;
            while (position < buffer.Length)
            {
            	// Block on a byte-by-byte basis until we reach end of stream.
                if (stream.Read(buffer, position, 1) != 1)
                {
                	return null;
                }
                if (buffer[position] == '\r')
				{
					continue;
				}
				if (buffer[position] == '\n')
				{
					break;
				}
				position++;
			}
			return Encoding.ASCII.GetString(buffer, 0, position);
   		} 
        
    	protected internal void Read()
    	{
    		if (stream != null)
    		{
    			return;
			}

			stream = client.GetStream();

			// RTSP-Version SP Status-Code SP Reason-Phrase CRLF
			string line = ReadLine();
			if (line == null)
			{
				throw new EndOfStreamException();
			}
#if TRACE
			Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("'{0}'", line), "RtspWebResponse.Read");
#endif
			string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 3)
			{
				throw new FormatException("RTSP-Version SP Status-Code SP Reason-Phrase CRLF");
			}
			int count = parts[0].IndexOf('/');
			if (count < 0)
			{
				throw new FormatException("RTSP-Version");
			}
			version = new Version(parts[0].Substring(count + 1));
			code = (HttpStatusCode)Convert.ToInt32(parts[1]);
			message = parts[2];

			// *(entity-header CRLF)
            while (true)
			{
				line = ReadLine();
				if (line == null)
				{
					throw new EndOfStreamException();
				}
     			if (line.Length == 0)
     			{
    				break;
				}
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("'{0}'", line), "RtspWebResponse.Read");
#endif
     			headers.Add(line);
			}
		}
   	}
}
