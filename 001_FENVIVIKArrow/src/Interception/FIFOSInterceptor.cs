using System;

using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;

namespace FENVIVIK.Arrow.Interception
{
	public class FIFOSInterceptor : SendInterceptor
	{
		private string localName;

        public FIFOSInterceptor(string name) : base("FIFOSendInterceptor","Send Interceptor that implements the FIFO ordering",null)
		{
			this.localName=name;
		}

		/// <summary>
		/// Rewrites outgoing requestResource calls so the source name gets the prefix "XXX"; the
		/// requester name is kept.
		/// </summary>
		public override void InterceptMessage(int threadID, ref Message msg)
		{
			MessageContentLayer mcl=(MessageContentLayer)msg.MessageContent.Peek();
			if((mcl.LayerContent).GetType().Equals(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation mci=(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;
				if(mci.MethodName.Equals("requestResource")) //filter the message
				{
					// The source name is rewritten in the call's own argument array, so the call
					// keeps its invocation ID and its result still reaches the caller. A
					// non-string argument throws InvalidCastException here.
					mci.Arguments[0]="XXX"+(string)mci.Arguments[0];
				}
			}
		}
	} // end FIFOSInterceptor class
}
