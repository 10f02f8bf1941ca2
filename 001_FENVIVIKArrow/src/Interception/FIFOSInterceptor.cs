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
		public override void InterceptMessage(int x, ref Message msg)
		{
			MessageContentLayer mcl=(MessageContentLayer)msg.MessageContent.Peek();
			if((mcl.LayerContent).GetType().Equals(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation mci=(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;
				if(mci.MethodName.Equals("requestResource")) //filter the message
				{
					// The old call layer is removed before the new one is pushed, so the stack
					// depth stays the same.
					msg.MessageContent.Pop();
					string newName="requestResource";
					Type[] paramTypes=new Type[2] {typeof(string), typeof(string)};
					// Both arguments are cast to string, so a non-string argument throws
					// InvalidCastException here.
					object[] args=new Object[2] {"XXX"+(string)((object[])mci.Arguments)[0], (string)((object[])mci.Arguments)[1]};
					MethodCallInformation newMci=new MethodCallInformation(newName, paramTypes, args);
					mcl=new MessageContentLayer(newMci, mcl.ContentProviderID);
					msg.MessageContent.Push(mcl);
				}
			}
		}
	} // end FIFOSInterceptor class
}
