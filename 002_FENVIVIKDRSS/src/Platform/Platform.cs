/*
 * Assembles one node: a transport layer on the given port, an interceptor-chain registry and a
 * stub-skeleton registry built on it, plus a background thread that resends stalled messages. The
 * transport must be built first because both registries take it, and the stub-skeleton registry
 * also needs the chain registry. The platform and both registries are then registered as active
 * objects so remote peers can reach them by name. Transport exception events are re-raised as the
 * platform's own, and a receive failure for unrecognized content puts the message into a queue
 * that the retry thread drains on each interval.
 */
using System;
using System.Collections;
using System.Threading;

using FENVIVIK.DRSS.Util;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Transport;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Summary description for Platform.
	/// </summary>
	public class Platform : MarshalByRefObject
	{
		#region Fields & Constants
		/// <summary>
		/// Fixed identifier for the platform, the same on every node because it is built from a
		/// constant string.
		/// </summary>
		public static Guid PLATFORM_ID = new Guid("00000000-0000-0000-0000-000000000001");

		private TransportLayer					tlTransportLayer;
		private PlatformInterceptorChainRegistry picRegistry;
		private PlatformStubSkeletonRegistry	pssRegistry;
		/// <summary>
		/// Wrapped with Queue.Synchronized because the receive event handler enqueues while the
		/// retry thread dequeues.
		/// </summary>
		private Queue							queStalledMessages;
		/// <summary>
		/// Milliseconds the retry thread sleeps between passes over the stalled queue, since the
		/// value goes to Thread.Sleep.
		/// </summary>
		private int								intDeliveryRetryInterval;
		#endregion

		#region Constructors
		/// <summary>
		/// Supplies defaults of 30000 and 120000 for the socket timeouts, 30000 for the response
		/// timeout and 60000 milliseconds between redelivery passes.
		/// </summary>
		public Platform(int intPortNumber) : this(intPortNumber, 30000, 120000, 30000, 60000)
		{
			
		}
		
		public Platform(int intPortNumber, int intSocketActionTimeout, int intSocketInactivityTimeout,
						int intDefaultResponseTimeout, int intDeliveryRetryInterval)
		{
			//Instantiate sub-components.
			tlTransportLayer		 = new TransportLayer(intPortNumber, intSocketActionTimeout, intSocketInactivityTimeout);
			picRegistry				 = new PlatformInterceptorChainRegistry(this, tlTransportLayer);
			pssRegistry				 = new PlatformStubSkeletonRegistry(this, tlTransportLayer, picRegistry, intDefaultResponseTimeout);
			queStalledMessages		 = Queue.Synchronized(new Queue());
			this.intDeliveryRetryInterval = intDeliveryRetryInterval;
			
			//Create stall re-delivery thread.
			Thread thdTimer			 = new Thread(new ThreadStart(RedeliverStalledMessagesBody));
			// A background thread does not keep the process alive, so the endless retry loop ends
			// when the last foreground thread exits.
			thdTimer.IsBackground    = true;
			thdTimer.Start();
			
			//Register local components for remote access.
			pssRegistry.RegisterActiveObject("Platform", "A reference to the local platform.", null, this);
			pssRegistry.RegisterActiveObject("IC_Registry", "A reference to the local interceptor-chain registry.", null, picRegistry);
			pssRegistry.RegisterActiveObject("SS_Registry", "A reference to the local stub-skeleton registry.", null, pssRegistry);
			
			//Register event forwarders.
			tlTransportLayer.ConnectExceptionEvent += new ExceptionEventDelegate(ConnectExceptionEventForwarder);
			tlTransportLayer.ReceiveExceptionEvent += new ExceptionEventDelegate(ReceiveExceptionEventForwarder);
			tlTransportLayer.CloseExceptionEvent   += new ExceptionEventDelegate(CloseExceptionEventForwarder);
		}

		#endregion
		
		#region Properties
		public PlatformInterceptorChainRegistry InterceptorChainRegistry
		{
			get { return picRegistry; }
		}
		
		public PlatformStubSkeletonRegistry StubSkeletonRegistry
		{
			get { return pssRegistry; }
		}
		
		public System.Net.IPEndPoint LocalEndPoint
		{
			get { return tlTransportLayer.LocalEndPoint; }
		}

		public int SenderConnectionCount
		{
			get { return tlTransportLayer.SenderConnectionCount; }
		}
		
		public int ReceiverConnectionCount
		{
			get { return tlTransportLayer.ReceiverConnectionCount; }
		}
		
		public int StalledMessageCount
		{
			get { return queStalledMessages.Count; }
		}

		#endregion
		
		#region Methods
		private void RedeliverStalledMessagesBody()
		{
			while(true)
			{
				Thread.Sleep(intDeliveryRetryInterval);

				// Counting down from the size seen at the start means messages added during the
				// pass wait for the next interval, so each pass ends.
				for(int i = queStalledMessages.Count; i > 0; i--)
				{
					Message msg = (Message)queStalledMessages.Dequeue();
					
					// Each stalled message is sent again through the transport unchanged, tagged
					// with the retry thread's hash code.
					tlTransportLayer.SendMessage(Thread.CurrentThread.GetHashCode(), msg);
				}
			}
		}
		
		#endregion
		
		#region Events
		public event ExceptionEventDelegate ConnectExceptionEvent;
		public event ExceptionEventDelegate ReceiveExceptionEvent;
		public event ExceptionEventDelegate CloseExceptionEvent;

		#endregion

		#region Event Forwarders
		/// <summary>
		/// Re-raises the exception with the platform, not the transport layer, as the sender.
		/// </summary>
		private void ConnectExceptionEventForwarder(object objSource, ExceptionEventArgs eeaArgs)
		{
			if(ConnectExceptionEvent != null)
			{
				ConnectExceptionEvent(this, eeaArgs);
			}
		}
		
		private void ReceiveExceptionEventForwarder(object objSource, ExceptionEventArgs eeaArgs)
		{
			if(ReceiveExceptionEvent != null)
			{
				// External handlers see the exception first; any stalled message is queued only
				// after they return.
				ReceiveExceptionEvent(this, eeaArgs);
			}
				
			// Only an exact UnrecognizedMessageContentException qualifies, because the types are
			// compared with Equals; a subclass would not be queued.
			if(eeaArgs.Exception.GetType().Equals(typeof(UnrecognizedMessageContentException)))
			{
				UnrecognizedMessageContentException umcException = (UnrecognizedMessageContentException)eeaArgs.Exception;
				// The message whose content could not be recognized is held and sent again after
				// the next retry interval.
				queStalledMessages.Enqueue(umcException.UnrecognizedMessage);
			}
		}
		
		private void CloseExceptionEventForwarder(object objSource, ExceptionEventArgs eeaArgs)
		{
			if(CloseExceptionEvent != null)
			{
				CloseExceptionEvent(this, eeaArgs);
			}
		}
		#endregion
	}
}
