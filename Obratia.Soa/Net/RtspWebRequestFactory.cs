/*
 * Builds an RtspWebRequest for each URI that WebRequest.Create passes to this factory.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;


namespace Obratia.Soa.Net
{
	public class RtspWebRequestFactory : IWebRequestCreate
	{
    	WebRequest IWebRequestCreate.Create(Uri uri)
 		{
			return new RtspWebRequest(uri);
		}
	}
}
