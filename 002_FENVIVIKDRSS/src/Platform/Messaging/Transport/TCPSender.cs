/*
 * Sends each Message by binary serialization over a TCP connection kept for each pair of caller
 * thread ID and destination endpoint, opening it on first use and reusing it afterwards. A
 * background thread sweeps the table every intInactivityTimeout ms and closes connections that
 * carried no message since the previous sweep. SendMessage and the sweep both take the table lock
 * before the per-connection lock.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Platform.Messaging.Transport
{
	/// <summary>
	/// Summary description for TCPSender.
	/// </summary>
	public class TCPSender : MessageSender
	{
		private Hashtable htSelectionTable;
		private int intConnectionCount;
		private Object mtx_intConnectionCount;
		private int intSendTimeout;
		private int intInactivityTimeout;

		public TCPSender(int intSendTimeout, int intInactivityTimeout)
		{
			htSelectionTable = new Hashtable();
			intConnectionCount = 0;
			mtx_intConnectionCount = new Object();

			this.intSendTimeout = intSendTimeout;
			this.intInactivityTimeout = intInactivityTimeout;

			//Start thread to periodically clean up sockets
			Thread thdCleanup = new Thread(new ThreadStart(SocketCleanupThreadBody));
			thdCleanup.IsBackground = true;				
			thdCleanup.Start();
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


		private void SocketCleanupThreadBody()
		{
			while (true)
			{
				Thread.Sleep(intInactivityTimeout);

				Hashtable htClone;

				lock(htSelectionTable)
				{
					// The loop enumerates a copy because it removes entries from the real table,
					// which would break enumerating that table directly.
					htClone = (Hashtable)htSelectionTable.Clone();

					foreach (DictionaryEntry de in htClone)
					{
						TCPClientUsedPair ctp = (TCPClientUsedPair)de.Value;

						lock(ctp)
						{
							// Used is cleared on one sweep and checked on the next, so an idle
							// connection lasts one to two sweep periods. With 5000 ms, a
							// connection last used just after a sweep closes about 10000 ms later,
							// and one used just before a sweep about 5000 ms later.
							if (!ctp.Used)
							{
								try
								{
									htSelectionTable.Remove(de.Key);

									lock(mtx_intConnectionCount)
									{
										--intConnectionCount;
									}

									ctp.TCPClient.Close();
								}
								catch (Exception e)
								{
									if (CloseExceptionEvent != null)
									{
										CloseExceptionEvent(this, new ExceptionEventArgs(e));
									}
								}
							}
							else
							{
								ctp.Used = false;
							}
						}
					}
				}

			}
		}

		#region IMessageSender Members

		public void SendMessage(int intThreadID, Message msg)
		{
			TCPClientUsedPair ctpSocket = null;
			TCPClientSelectionKey cskKey = new TCPClientSelectionKey(intThreadID, msg.DestinationAddress.PlatformIPEndPoint);

			lock(htSelectionTable)
			{
				if (htSelectionTable.Contains(cskKey))
				{
					ctpSocket = (TCPClientUsedPair)htSelectionTable[cskKey];
				}
				else
				{
					TcpClient tcpClient = new TcpClient(msg.DestinationAddress.PlatformIPEndPoint.Address.ToString(),
						msg.DestinationAddress.PlatformIPEndPoint.Port);
					tcpClient.SendTimeout = intSendTimeout;

					ctpSocket = new TCPClientUsedPair(tcpClient);

					htSelectionTable.Add(cskKey, ctpSocket);

					lock(mtx_intConnectionCount)
					{
						++intConnectionCount;
					}
				}

				// The pair is locked before the table lock is released, so the sweep, which needs
				// the table lock first, cannot close this connection between lookup and write.
				Monitor.Enter(ctpSocket);
			}

			try
			{
				BinaryFormatter bf = new BinaryFormatter();

				bf.Serialize(ctpSocket.TCPClient.GetStream(), msg);

				// Set only after a successful write; if Serialize throws, the flag stays as it was
				// and the connection stays in the table.
				ctpSocket.Used = true;
			}
			finally
			{
				Monitor.Exit(ctpSocket);
			}
		}

		#endregion

		public event ExceptionEventDelegate CloseExceptionEvent;

		/// <summary>
		/// Two keys are equal when both thread ID and endpoint are equal; the hash XORs the two
		/// hashes so equal keys hash alike.
		/// </summary>
		private class TCPClientSelectionKey
		{
			private int intThreadID;
			private IPEndPoint ipeIPEndPoint;

			public TCPClientSelectionKey(int intThreadID, IPEndPoint ipeIPEndPoint)
			{
				this.intThreadID = intThreadID;
				this.ipeIPEndPoint = ipeIPEndPoint;
			}

			public override Boolean Equals(Object objSelectionKey)
			{
				TCPClientSelectionKey cskCompare = (TCPClientSelectionKey)objSelectionKey;

				return intThreadID == cskCompare.intThreadID && ipeIPEndPoint.Equals(cskCompare.ipeIPEndPoint);
			}

			public override int GetHashCode()
			{
				return intThreadID.GetHashCode() ^ ipeIPEndPoint.GetHashCode();
			}
		}

		private class TCPClientUsedPair
		{
			private TcpClient tcpClient;
			private Boolean bolUsed;

			public TCPClientUsedPair(TcpClient tcpClient)
			{
				this.tcpClient = tcpClient;
				// Starts as used so a new connection survives the first sweep after it opens.
				bolUsed = true;
			}

			public TcpClient TCPClient
			{
				get
				{
					return tcpClient;
				}
			}

			public Boolean Used
			{
				get
				{
					return bolUsed;
				}
				set
				{
					bolUsed = value;
				}
			}
		}
	}
}
