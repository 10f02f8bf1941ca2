/*
 * Ties the transport together. One LocalDeliveryRouter receives both messages arriving through
 * TCPReceiver and messages addressed to this platform's own endpoint, while messages for other
 * endpoints go out through TCPSender. The exception events of sender and receiver are re-raised as
 * this object's events, with the layer as their source.
 */
using System;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.Sockets;

using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Platform.Messaging.Transport
{
	/// <summary>
	/// Summary description for TransportLayer.
	/// </summary>
	public class TransportLayer : MessageSender
	{
		private IPEndPoint ipeLocalEndPoint;
		private LocalDeliveryRouter ldrLocalRouter;
		private TCPSender tcpSender;
		private TCPReceiver tcpReceiver;


		public TransportLayer(int intPortNumber, int intSocketActionTimeout, int intSocketInactivityTimeout)
		{
			// The address other platforms answer to: the host named by the "PlatformHostName"
			// application setting when it is set, else this machine's own name.
			string strHostName = System.Configuration.ConfigurationManager.AppSettings["PlatformHostName"];
			IPHostEntry iphostEntry = Dns.Resolve(strHostName != null ? strHostName : Dns.GetHostName());
			// Only the first resolved address is used, so a message counts as local only when its
			// destination endpoint has that address and this port.
			ipeLocalEndPoint = new IPEndPoint(iphostEntry.AddressList[0], intPortNumber);

			ldrLocalRouter = new LocalDeliveryRouter();
			// The sender sweeps every half inactivity timeout, so its idle connections close after
			// half to all of that timeout, while the receiver waits for more than the full
			// timeout; e.g. 10000 ms gives the sender 5000 ms sweeps.
			tcpSender = new TCPSender(intSocketActionTimeout, intSocketInactivityTimeout/2);
			tcpReceiver = new TCPReceiver(ldrLocalRouter, intPortNumber, intSocketActionTimeout, intSocketInactivityTimeout);

			tcpReceiver.ConnectExceptionEvent += new ExceptionEventDelegate(ConnectExceptionEventForwarder);
			tcpReceiver.ReceiveExceptionEvent += new ExceptionEventDelegate(ReceiveExceptionEventForwarder);
			tcpSender.CloseExceptionEvent += new ExceptionEventDelegate(CloseExceptionEventForwarder);
			tcpReceiver.CloseExceptionEvent += new ExceptionEventDelegate(CloseExceptionEventForwarder);
		}


		public IPEndPoint LocalEndPoint
		{
			get
			{
				return ipeLocalEndPoint;
			}
		}

		public int SenderConnectionCount
		{
			get
			{
				return tcpSender.ConnectionCount;
			}
		}

		public int ReceiverConnectionCount
		{
			get
			{
				return tcpReceiver.ConnectionCount;
			}
		}

		#region IMessageSender Members

		public void SendMessage(int intThreadID, Message msg)
		{
			if (ipeLocalEndPoint.Equals(msg.DestinationAddress.PlatformIPEndPoint))
			{
				// Local delivery failures, such as an unregistered destination, are raised as
				// ReceiveExceptionEvent instead of being thrown to the caller.
				try
				{
					ldrLocalRouter.ReceiveMessage(msg);
				}
				catch (Exception e)
				{
					if (ReceiveExceptionEvent != null)
					{
						ReceiveExceptionEvent(this, new ExceptionEventArgs(e));
					}
				}
			}
			else
			{
				// Remote sends are not caught here, so a failed connect or write throws to the
				// caller.
				tcpSender.SendMessage(intThreadID, msg);
			}
		}

		#endregion

		public void RegisterMessageReceiver(Guid guiObjectID, MessageReceiver mrReceiver)
		{
			ldrLocalRouter.RegisterMessageReceiver(guiObjectID, mrReceiver);
		}

		public void UnregisterMessageReceiver(Guid guiObjectID)
		{
			ldrLocalRouter.UnregisterMessageReceiver(guiObjectID);
		}


		#region Exception Event Forwarders

		public event ExceptionEventDelegate ConnectExceptionEvent;
		public event ExceptionEventDelegate ReceiveExceptionEvent;
		public event ExceptionEventDelegate CloseExceptionEvent;

		private void ConnectExceptionEventForwarder(Object objSource, ExceptionEventArgs eeaArgs)
		{
			if (ConnectExceptionEvent != null)
			{
				ConnectExceptionEvent(this, eeaArgs);
			}
		}

		private void ReceiveExceptionEventForwarder(Object objSource, ExceptionEventArgs eeaArgs)
		{
			if (ReceiveExceptionEvent != null)
			{
				ReceiveExceptionEvent(this, eeaArgs);
			}
		}

		private void CloseExceptionEventForwarder(Object objSource, ExceptionEventArgs eeaArgs)
		{
			if (CloseExceptionEvent != null)
			{
				CloseExceptionEvent(this, eeaArgs);
			}
		}

		#endregion



	}
}
