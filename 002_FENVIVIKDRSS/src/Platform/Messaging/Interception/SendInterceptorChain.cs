/*
 * Runs each registered SendInterceptor in list order on an outgoing message under the reader lock,
 * then hands the result, with the same thread ID, to the sink given at construction.
 */
using System;
using System.Threading;

namespace FENVIVIK.DRSS.Platform.Messaging.Interception
{
	/// <summary>
	/// Summary description for SendInterceptorChain.
	/// </summary>
	public class SendInterceptorChain : InterceptorChain, MessageSender
	{
		private MessageSender msSink;


		public SendInterceptorChain(MessageSender msSink, String strName, String strDescription, Object objSpecification) : base(strName, strDescription, objSpecification)
		{
			this.msSink = msSink;
		}


		#region IMessageSender Members

		public void SendMessage(int intThreadID, Message msg)
		{
			rwlLock.AcquireReaderLock(Timeout.Infinite);

			try
			{
				for (int i = 0; i < alInterceptors.Count; ++i)
				{
					((SendInterceptor)alInterceptors[i]).InterceptMessage(intThreadID, ref msg);
				
					// A null message ends the chain, and nothing reaches the sink.
					if (msg == null)
					{
						break;
					}
				}
			}
			finally
			{
				rwlLock.ReleaseReaderLock();
			}

			if (msg != null)
			{
				msSink.SendMessage(intThreadID, msg);
			}
		}

		#endregion


	}
}
