/*
 * Listens on a TCP port and turns each accepted connection into a stream of binary-serialized
 * Message objects, which it hands to one MessageReceiver. The constructor starts the listener and
 * a background accept thread at once. Each connection then gets its own background thread, which
 * reads until the link has been idle too long or the stream ends, then closes it. ConnectionCount
 * is kept under its own lock object. Failures in these threads are raised as the three exception
 * events, not thrown.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.IO;

using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Platform.Messaging.Transport
{
	/// <summary>
	/// Summary description for TCPReceiver.
	/// </summary>
	public class TCPReceiver
	{
		private MessageReceiver mrReceiverTarget;
		private int intPortNumber;
		private TcpListener tcpListener;
		private int intConnectionCount;
		private Object mtx_intConnectionCount;
		private int intReceiveTimeout;
		private int intInactivityTimeout;

		public TCPReceiver(MessageReceiver mrReceiverTarget, int intPortNumber, int intReceiveTimeout, int intInactivityTimeout)
		{
			this.mrReceiverTarget = mrReceiverTarget;
			this.intPortNumber = intPortNumber;

			tcpListener = null;
			intConnectionCount = 0;
			mtx_intConnectionCount = new Object();

			this.intReceiveTimeout = intReceiveTimeout;
			this.intInactivityTimeout = intInactivityTimeout;

			tcpListener = new TcpListener(intPortNumber);

			tcpListener.Start();

			Thread thdReceive = new Thread(new ThreadStart(AcceptThreadBody));
			thdReceive.IsBackground = true;				
			thdReceive.Start();
		}


		public Int32 ConnectionCount
		{
			get
			{
				lock(mtx_intConnectionCount)
				{
					return intConnectionCount;
				}
			}
		}


		/// <summary>
		/// Never returns: after an accept error is reported, the loop goes on accepting.
		/// </summary>
		private void AcceptThreadBody()
		{
			while (true)
			{
				try
				{
					TcpClient tcpClient = tcpListener.AcceptTcpClient();
					// The receive timeout makes a blocked read give up after intReceiveTimeout ms,
					// which lets the reader thread check inactivity between messages.
					tcpClient.ReceiveTimeout = intReceiveTimeout;

					lock(mtx_intConnectionCount)
					{
						++intConnectionCount;
					}

					Thread thdReceive = ThreadWithArgumentsFactory.CreateThread(new ThreadWithArgumentsStart(ReceiveThreadBody), tcpClient);
					thdReceive.IsBackground = true;				
					thdReceive.Start();
				}
				catch (SocketException e)
				{
					// An interrupted accept is dropped without an event; other socket errors are
					// reported.
					if (e.ErrorCode != (int)SocketError.Interrupted)
					{
						if (ConnectExceptionEvent != null)
						{
							ConnectExceptionEvent(this, new ExceptionEventArgs(e));
						}
					}
				}
				catch (Exception e)
				{
					if (ConnectExceptionEvent != null)
					{
						ConnectExceptionEvent(this, new ExceptionEventArgs(e));
					}
				}
			}
		}
		
		private void ReceiveThreadBody(Object obj_tcpClient)
		{
			TcpClient tcpClient = (TcpClient)obj_tcpClient;

			// Times are in milliseconds: Ticks count 100 ns units, 10,000 per millisecond.
			long lgLastActivityTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

			bool boolInactive = false;

			while (!boolInactive)
			{
				try
				{
					BinaryFormatter bf = new BinaryFormatter();
					Message msg = (Message)bf.Deserialize(tcpClient.GetStream());

					mrReceiverTarget.ReceiveMessage(msg);

					// Updated only after the receiver returns, so a message whose delivery throws
					// does not count as activity.
					lgLastActivityTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
				}
				catch (IOException e)
				{
					// A timed-out read arrives as an IOException that wraps a SocketException with
					// TimedOut; that is the idle case and is not reported, while other IO errors
					// are.
					if (!(e.InnerException != null && e.InnerException.GetType().Equals(typeof(SocketException)) && ((SocketException)e.InnerException).ErrorCode == (int)SocketError.TimedOut))
					{
						if (ReceiveExceptionEvent != null)
						{
							ReceiveExceptionEvent(this, new ExceptionEventArgs(e));
						}
					}
				}
				catch (Exception e)
				{
					if (ReceiveExceptionEvent != null)
					{
						ReceiveExceptionEvent(this, new ExceptionEventArgs(e));
					}

					// The stream has ended (the sender closed the connection): every further read fails
					// at once, so the connection is closed rather than read again until it times out.
					if (e is SerializationException)
					{
						boolInactive = true;
					}
				}

				long lgCurrentTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

				// E.g. with a 1000 ms receive timeout and a 5000 ms inactivity timeout, an idle
				// connection ends after about five timed-out reads, once more than 5000 ms have
				// passed since the last message.
				if (lgCurrentTime - lgLastActivityTime > intInactivityTimeout)
				{
					boolInactive = true;
				}
			}

			try
			{
				// The count drops before Close, so it falls even when closing throws.
				lock(mtx_intConnectionCount)
				{
					--intConnectionCount;
				}

				tcpClient.Close();
			}
			catch (Exception e)
			{
				if (CloseExceptionEvent != null)
				{
					CloseExceptionEvent(this, new ExceptionEventArgs(e));
				}
			}
		}

		public event ExceptionEventDelegate ConnectExceptionEvent;
		public event ExceptionEventDelegate ReceiveExceptionEvent;
		public event ExceptionEventDelegate CloseExceptionEvent;
	}
}
