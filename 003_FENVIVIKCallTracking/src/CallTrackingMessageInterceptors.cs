/*
 * Two message interceptors, one for outgoing and one for incoming messages, run the same steps.
 * Each finds the topmost method-call layer in the message's content stack and puts every popped
 * layer back in its original order. It then records the call, with source, destination and local
 * time, in a CallLog reached through a proxy. Any exception is swallowed, so a logging failure
 * does not stop the message.
 */
using System;
using System.Collections;
using System.Reflection;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;

namespace FENVIVIK.CallTracking
{
	public class CallTrackingReceiveInterceptor : ReceiveInterceptor
	{
		#region Fields

		private CallLog							clCallLog;

		#endregion

		#region Constructors
		
		public CallTrackingReceiveInterceptor (Platform plaLocalPlatform, TransportLayer tlTransportLayer,
			PlatformHostedObjectAddress phoRemoteCallLogAddress) :
			base ("Call_Tracking", "Call tracking services.", null)
		{
			// Each entry this interceptor logs goes to the CallLog at phoRemoteCallLogAddress,
			// through the proxy returned by the platform's stub/skeleton registry.
			this.clCallLog = (CallLog)(plaLocalPlatform.StubSkeletonRegistry.GetActiveObjectProxy(phoRemoteCallLogAddress, typeof(CallLog)));
		}

		#endregion

		#region Methods

		public override void InterceptMessage (ref Message msg)
		{
			try
			{
				Stack		stkUnprocessedMessageContentLayers = new Stack(msg.MessageContent.Count);
				MethodCallInformation	mciCallInformation = null;

				// Pops until the first MethodCallInformation layer is found; if there is none, the
				// whole stack is popped.
				while ((mciCallInformation == null) && (msg.MessageContent.Count > 0))
				{
					MessageContentLayer		mclContentLayer = (MessageContentLayer)(msg.MessageContent.Pop());

					stkUnprocessedMessageContentLayers.Push(mclContentLayer);

					// IsAssignableFrom also matches subclasses of MethodCallInformation.
					if (typeof(MethodCallInformation).IsAssignableFrom(mclContentLayer.LayerContent.GetType()))
					{
						mciCallInformation = (MethodCallInformation)(mclContentLayer.LayerContent);
					}
				}

				// Popped layers come back in reverse, which restores the original order. For a
				// stack of A, B, call, C from the top, the side stack holds call, B, A, and
				// pushing them back gives A, B, call, C.
				while (stkUnprocessedMessageContentLayers.Count > 0)
				{
					msg.MessageContent.Push(stkUnprocessedMessageContentLayers.Pop());
				}

				// Messages with no method-call layer produce no entry.
				if (mciCallInformation != null)
				{
					CallLogEntry		cleLogEntry =
						new CallLogEntry(msg.SourceAddress, msg.DestinationAddress, mciCallInformation, DateTime.Now);

					this.clCallLog.LogCall(cleLogEntry);
				}
			}
			catch (Exception)
			{
				// A call that cannot be logged still goes on through the chain.
			}
		}

		#endregion
	}

	/// <summary>
	/// Runs the same search, restore and log steps on outgoing messages.
	/// </summary>
	public class CallTrackingSendInterceptor : SendInterceptor
	{
		#region Fields

		private CallLog			clCallLog;
		
		#endregion


		#region Constructors
		
		public CallTrackingSendInterceptor (Platform plaLocalPlatform, TransportLayer tlTransportLayer,
			PlatformHostedObjectAddress phoRemoteCallLogAddress) :
			base ("Call_Tracking", "Call tracking services.", null)
		{
			this.clCallLog = (CallLog)(plaLocalPlatform.StubSkeletonRegistry.GetActiveObjectProxy(phoRemoteCallLogAddress, typeof(CallLog)));
		}

		#endregion

		#region Methods

		public override void InterceptMessage (int intThreadID, ref Message msg)
		{
			try
			{
				Stack		stkUnprocessedMessageContentLayers = new Stack(msg.MessageContent.Count);
				MethodCallInformation	mciCallInformation = null;

				while ((mciCallInformation == null) && (msg.MessageContent.Count > 0))
				{
					MessageContentLayer		mclContentLayer = (MessageContentLayer)(msg.MessageContent.Pop());

					stkUnprocessedMessageContentLayers.Push(mclContentLayer);

					if (typeof(MethodCallInformation).IsAssignableFrom(mclContentLayer.LayerContent.GetType()))
					{
						mciCallInformation = (MethodCallInformation)(mclContentLayer.LayerContent);
					}
				}

				while (stkUnprocessedMessageContentLayers.Count > 0)
				{
					msg.MessageContent.Push(stkUnprocessedMessageContentLayers.Pop());
				}

				if (mciCallInformation != null)
				{
					CallLogEntry		cleLogEntry =
						new CallLogEntry(msg.SourceAddress, msg.DestinationAddress, mciCallInformation, DateTime.Now);

					this.clCallLog.LogCall(cleLogEntry);
				}
			}
			catch (Exception)
			{
				// A call that cannot be logged still goes on through the chain.
			}
		}

		#endregion
	}
}
