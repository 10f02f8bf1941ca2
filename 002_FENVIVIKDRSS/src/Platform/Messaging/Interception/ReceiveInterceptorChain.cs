/*
 * Checks that a received message's content layers line up with the registered interceptors, runs
 * the interceptors in list order under the reader lock, and passes what survives to a
 * LocalDeliveryRouter that picks the sink registered for the destination's object ID.
 */
using System;
using System.Threading;

using FENVIVIK.DRSS.Platform.Messaging.Transport;

namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	/// <summary>
	/// Summary description for ReceiveInterceptorChain.
	/// </summary>
	public class ReceiveInterceptorChain : InterceptorChain, MessageReceiver
	{
		private LocalDeliveryRouter ldrLocalRouter;


		public ReceiveInterceptorChain(String strName, String strDescription, Object objSpecification) : base(strName, strDescription, objSpecification)
		{
			ldrLocalRouter = new LocalDeliveryRouter();
		}


		public void RegisterSink(Guid guiObjectID, MessageReceiver mrReceiver)
		{
			ldrLocalRouter.RegisterMessageReceiver(guiObjectID, mrReceiver);
		}

		public void UnregisterSink(Guid guiObjectID)
		{
			ldrLocalRouter.UnregisterMessageReceiver(guiObjectID);
		}

		#region IMessageReceiver Members

		public void ReceiveMessage(Message msg)
		{
			rwlLock.AcquireReaderLock(Timeout.Infinite);
			
			Boolean bolContentProvidersRecognized = false;

			try
			{
				bolContentProvidersRecognized = ContentProvidersRecognized(msg);

				if (bolContentProvidersRecognized)
				{
					for (int i = 0; i < alInterceptors.Count; ++i)
					{
						((ReceiveInterceptor)alInterceptors[i]).InterceptMessage(ref msg);
				
						if (msg == null)
						{
							break;
						}
					}
				}
			}
			finally
			{
				rwlLock.ReleaseReaderLock();
			}

			// Thrown only after the lock is released; in this case no interceptor has run.
			if (!bolContentProvidersRecognized)
			{
				throw new UnrecognizedMessageContentException(msg);
			}

			if (msg != null)
			{
				ldrLocalRouter.ReceiveMessage(msg);
			}
		}

		#endregion


		/// <summary>
		/// Pairs layers, top of the stack first, with interceptors whose consumer ID is not
		/// Guid.Empty, in list order, and requires equal IDs in each pair. E.g. layers A and B over
		/// bottom layer C, with interceptors [X empty, Y for A, Z for B]: A skips X and matches Y,
		/// B matches Z, and C is not checked, so the result is true. Without Z, B finds no
		/// interceptor, so the result is false.
		/// </summary>
		private Boolean ContentProvidersRecognized(Message msg)
		{

			int intInterceptorsIn = 0;
			int intMessageContentLayersIn = 0;

			foreach (MessageContentLayer mcl in msg.MessageContent)
			{
				++intMessageContentLayersIn;

				// The bottom layer is never paired, so a message with one layer or none always
				// passes.
				if (intMessageContentLayersIn != msg.MessageContent.Count)
				{
					while ((intInterceptorsIn < alInterceptors.Count) && (((ReceiveInterceptor)alInterceptors[intInterceptorsIn]).ContentConsumerID.Equals(Guid.Empty)))
					{
						++intInterceptorsIn;
					}

					if (intInterceptorsIn == alInterceptors.Count)
					{
						return false;
					}

					if (!((ReceiveInterceptor)alInterceptors[intInterceptorsIn]).ContentConsumerID.Equals(mcl.ContentProviderID))
					{
						return false;
					}

					++intInterceptorsIn;
				}
			}

			return true;
		}
	}
}
