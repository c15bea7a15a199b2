using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obratia.Soa.Interop;
using Obratia.Soa.IO;


namespace Obratia.Soa.Net
{
	[CLSCompliant(false)]
	public class RtpClient
	{
	   	private Socket socket;
		private RtpProfile profile;
		private bool active;
		private bool closing;
		private Thread thread;
		private ProtocolType protocol = ProtocolType.Tcp;
		private RtpFrameReceived received;
		private RtpSendFrame send;
		private uint mask = 0xffffffff;

		public RtpClient(RtpProfile profile)
		{
			this.profile = profile;
		}

		public RtpClient(RtpProfile profile, uint mask)
		{
			this.profile = profile;
			this.mask = mask;
		}

		public void Open(ProtocolType protocol, EndPoint local)
		{
			this.protocol = protocol;
			if (local == null)
			{
				throw new ArgumentNullException("local");
			}

			switch (this.protocol)
			{
			case ProtocolType.Tcp:
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				break;
			case ProtocolType.Udp:
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				break;
			default:
				throw new ArgumentException("Unsupported protocol");
			}
			
			socket.Bind(local);
		}

		public EndPoint LocalEndPoint
		{
			get
			{
				if (socket == null)
				{
					return null;
				}
				
				return socket.LocalEndPoint;
			}
		}

		public void SetReceiveBufferSize(int value)
		{
			if (socket == null)
			{
				return;
			}
			socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
		}

		public void SetSendBufferSize(int value)
		{
			if (socket == null)
			{
				return;
			}
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
		}

		public void Closing()
		{
			closing = true;
		}
  
		public void Close()
		{
			try
			{
				if (socket != null)
				{
					socket.Close();
				}

				active = false;

				/**
					If the client is active then wait five seconds
					for the thread to exit normally.
				*/
				if (thread != null)
				{
					thread.Join(5000);
				}
			}
			finally
			{
				thread = null;
				socket = null;
			}
		}
  
		public void StartReceiving(EndPoint remote, RtpFrameReceived callback)
		{
			received = callback;

			if (socket == null)
			{
				throw new ApplicationException("Client is not open");
			}

			switch (protocol)
			{
			case ProtocolType.Tcp:
				socket.Connect(remote); 
				break;
			case ProtocolType.Udp:
				if (remote != null)
				{
					socket.Connect(remote); 
				}
				break;
			default:
				throw new ApplicationException("Unsupported protocol");				
			}

			closing = false;
			active = true;
			thread = new Thread(new ThreadStart(this.Receive));
			thread.Priority = ThreadPriority.Highest;
			thread.Start();
  		}
  
		public void StartSending(EndPoint remote, RtpSendFrame callback)
		{
			send = callback;

			if (socket == null)
			{
				throw new ApplicationException("Client is not open");
			}

			switch (protocol)
			{
			case ProtocolType.Tcp:
				socket.Connect(remote); 
				break;
			case ProtocolType.Udp:
				if (remote != null)
				{
					socket.Connect(remote); 
				}
				break;
			default:
				throw new ApplicationException("Unsupported protocol");				
			}

			active = true;
			thread = new Thread(new ThreadStart(this.Send));
			thread.Priority = ThreadPriority.Highest;
			thread.Start();
  		}

		public void Stop()
		{
			active = false;
			if (thread != null)
			{
				thread.Join(5000);
				thread = null;
			}
		}

		public virtual void Receive()
		{
			Thread.BeginThreadAffinity();
			Kernel32.SetThreadAffinityMask(Kernel32.GetCurrentThread(), new UIntPtr(this.mask));
			try
			{
			   	RtpFrame frame = null;
				ushort? sequenceNumber = null;

				while (active)
				{
					RtpPacket packet = profile.AcquirePacket();
					
					if (protocol == ProtocolType.Udp)
					{
						packet.Length = socket.Receive(packet.Buffer);
						if (packet.Length == 0)
						{
							break;
						}
					}
					
					if (protocol == ProtocolType.Tcp)
					{
						if (socket.Receive(packet.Buffer, 2, SocketFlags.None) != 2)		// Be optimist that we receive the entire length, it is only two bytes!
						{
							break;		// We end when we encounter end of stream.
						}
						packet.Length = ByteOrderConverter.NetworkOrder.ToUInt16(packet.Buffer, 0);
						if (packet.Length == 0)
						{
							break;
						}
			             
						int n = 0, offset = 0, remaining = packet.Length;
						while (remaining > 0)
						{
							n = socket.Receive(packet.Buffer, offset, remaining, SocketFlags.None);
							if (n == 0)
							{
								return;		// End of stream before the whole packet arrived.
							}
							offset += n;
							remaining -= n;
						}
					}
		            
					packet.Read();
					int? first = sequenceNumber;

					if (first == null)
					{
						sequenceNumber = packet.SequenceNumber;
					}

					if (frame == null)
					{
						frame = RtpFrame.Acquire(profile);
						frame.SequenceNumber = sequenceNumber.Value;
					}
		            
					if (frame.Assemble(packet))
					{
						received(frame);
						sequenceNumber = frame.SequenceNumber;
						frame = null;
					}
				}
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, "exiting normally", "RtpClient.Receive");
#endif
			}
			catch (SocketException)
			{
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, "exiting due to SocketException", "RtpClient.Receive");
#endif
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, "exiting due to ThreadAbortException", "RtpClient.Receive");
#endif
			}
			catch (Exception x)
			{
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, x, "RtpClient.Receive");
#endif
			}
		}
		
		public virtual void Send()
		{
      		ushort sequenceNumber = 0;
			Thread.BeginThreadAffinity();
			Kernel32.SetThreadAffinityMask(Kernel32.GetCurrentThread(), new UIntPtr(this.mask));

			try
			{
			   	while (active)
				{   
					RtpPacket packet = profile.AcquirePacket();
					
					if (protocol == ProtocolType.Udp)
					{
						packet.Length = socket.Receive(packet.Buffer);
						if (packet.Length == 0)
						{
							break;
						}
					}
					
					if (protocol == ProtocolType.Tcp)
					{
						if (socket.Receive(packet.Buffer, 2, SocketFlags.None) != 2)		// Be optimist that we receive the entire length, it is only two bytes!
						{
							break;		// We end when we encounter end of stream.
						}
						packet.Length = ByteOrderConverter.NetworkOrder.ToUInt16(packet.Buffer, 0);
						if (packet.Length == 0)
						{
							break;
						}
			             
						int n = 0, offset = 0, remaining = packet.Length;
						while (remaining > 0)
						{
							n = socket.Receive(packet.Buffer, offset, remaining, SocketFlags.None);
							if (n == 0)
							{
								return;		// End of stream before the whole packet arrived.
							}
							offset += n;
							remaining -= n;
						}
					}
		            
					packet.Read();

					RtpFrame request = RtpFrame.Acquire(profile);
 					request.Assemble(packet);

					/**
						Retrieve the frame and resolve any default behavior.
						A null response means send back what we received.
					*/
					RtpFrame response = send(request);
					if (response == null)
					{
 						response = request; 
						response.HeaderExtension.RemoveAllExtensions();
					}
					else
					{
						// Delete any packet and extensions that we are not using!
						request.Release();
					}
					response.SequenceNumber = sequenceNumber;
					response.Segment();

					response.HeaderExtension.ExtendPacket(response.Packets[0]);

					// Send all packets of the response
					for (int i = 0; i < response.Packets.Count; i++)
					{
						packet = response.Packets[i];
            			packet.Write();

 						if (protocol == ProtocolType.Udp)
						{
							socket.Send(packet.Buffer, packet.Length, SocketFlags.None);
						}
						if (protocol == ProtocolType.Tcp)
						{
							socket.Send(ByteOrderConverter.NetworkOrder.GetBytes((ushort)packet.Length));
							socket.Send(packet.Buffer, packet.Length, SocketFlags.None);
						}
					}

 					sequenceNumber = response.SequenceNumber;
					response.Clear();
					response.Release();
				}
			}
			catch (SocketException)
			{
				if (!closing)
				{
					send(null);
				}
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, "exiting due to SocketException", "RtpClient.Send");
#endif
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, "exiting due to ThreadAbortException", "RtpClient.Send");
#endif
			}
			catch (Exception x)
			{
#if TRACE
				Trace.WriteLineIf(Namespace.TraceVerbose, x, "RtpClient.Send");
#endif
			}
		}
	}
}
