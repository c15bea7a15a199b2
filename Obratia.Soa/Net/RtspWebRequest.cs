using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;


namespace Obratia.Soa.Net
{
	public class RtspWebRequest : WebRequest
	{
		static RtspWebRequest()
		{
			RegisterPrefix("rtsp", new RtspWebRequestFactory());
		}

		public const int DefaultPort = 554;
    	private string method = "DESCRIBE";
    	private Uri uri;
		private TcpClient client;
		private Stream stream;
    	private bool server;
    	private WebHeaderCollection headers = new WebHeaderCollection();
		private RtspWebResponse response;

		public RtspWebRequest(Uri uri)
		{
			this.uri = uri;
  		}

		public RtspWebRequest(RtspRequestMethod method, Uri uri, TcpClient client)
 		{
 			this.method = method.ToString();
			this.uri = uri;
			this.client = client;
		}

#region WebRequest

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
				return headers[HttpRequestHeader.ContentType];
			}
    		set
    		{
    			headers[HttpRequestHeader.ContentType] = value;
			}
		}
  
		public override WebHeaderCollection Headers
		{
			get
			{
				return headers;
			}
			set
			{
				headers = value;
			}
		}

		public override string Method
		{
			get
			{
				return method;
			}
			set
			{
				RtspRequestMethod value2 = (RtspRequestMethod)Enum.Parse(typeof(RtspRequestMethod), value, true);
				method = value2.ToString();
			}
		}

		public override Uri RequestUri
		{
			get
			{
				return uri;
			}
		}

    	public override Stream GetRequestStream()
    	{
    		Connect();
    		Write();
			return client.GetStream();
		}

		public override WebResponse GetResponse()
 		{
			if (response != null)
			{
				return response;
			}
			
			Connect();
    		Write();
			response = new RtspWebResponse(method, uri, client);	
			response.GetResponseStream();
			return response;
		}

#endregion

  		public void AddRequestHeader(string name, string value)
		{
			headers.Add(name, value);
		}

  		public void AddRequestHeader(string name, string format, object value)
		{
			headers.Add(name, string.Format(format, value));
		}

  		public void AddRequestHeader(string name, string format, params object[] values)
		{
			headers.Add(name, string.Format(format, values));
		}

		private void Connect()
		{
			if (client != null)
			{
				return;
			}

			string host = uri.DnsSafeHost;
       		IPAddress[] addresses = Dns.GetHostAddresses(host);
			if (addresses == null || addresses.Length == 0)
			{
				throw new IOException("Unable to resolve host '" + host + "'");
			}
			
    		int port = uri.Port;
    		if (port < 0)
    		{
    			port = DefaultPort;
			}

			client = new TcpClient();
			client.Connect(addresses, port);
		}
       
		private void WriteLine(string line)
		{
			if (stream == null)
			{
				return;
			}
			
		    byte[] ba = Encoding.ASCII.GetBytes(line + "\r\n");
		    stream.Write(ba, 0, ba.Length);
		}
		
		private void Write()
		{
			if (stream != null)
			{
				return;
			}
			
			stream = client.GetStream();

			string resource = "*";
			if (!server)
			{
				resource = uri.AbsoluteUri;
			}
			string line = string.Format("{0} {1} RTSP/1.0", method, resource);
			WriteLine(line);
#if TRACE
  			Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("'{0}'", line), "RtspWebRequest.Write");
#endif
   			
    		for (int i = 0; i < headers.Count; i++)
    		{
				string name = headers.GetKey(i);
				string value = headers.Get(i);
    			line = string.Format("{0}: {1}", name, value);
				WriteLine(line);
#if TRACE
  				Trace.WriteLineIf(Namespace.TraceVerbose, string.Format("'{0}'", line), "RtspWebRequest.Write");
#endif
			}

			WriteLine(string.Empty);
    		stream.Flush();
		}
	}
}
