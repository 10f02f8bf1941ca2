/*
 * Receive-side check on incoming requestResource calls: each one is passed to the Stabilizer's
 * receiveFind, and when that reports a repeated find, the message is replaced by ref with a method
 * result sent straight back to the caller through the transport layer.
 */
using System;

using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;

using FENVIVIK.Arrow.Protocol;

namespace FENVIVIK.Arrow.Interception.Stabilization
{
	public partial class StabRInterceptor : ReceiveInterceptor
	{
		private Platform pla;
		private TransportLayer tl;
		private Stabilizer stab;
		private string localName;

        public StabRInterceptor(Platform pla, TransportLayer tl, Stabilizer stab, string name) : base("StabRInterceptor","Stabilizing Receive Interceptor",null)
		{
			this.pla=pla;
			this.tl=tl;
			this.stab=stab;
			this.localName=name;
		}

		private StabRInterceptor() : base("StabRInterceptor","Stabilizing Receive Interceptor",null)
		{
		}

		public override void InterceptMessage(ref Message msg)
		{
			MessageContentLayer mcl=(MessageContentLayer)msg.MessageContent.Peek();
			if((mcl.LayerContent).GetType().Equals(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation mci=(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;
				if(mci.MethodName.Equals("requestResource")) //filter the message
				{
					//check
					Object[] argList=mci.Arguments; //ala: string sourceName, string requesterName
					// Arguments are read by position, source name first and requester second;
					// false means the local link already points at the source.
					if(!stab.receiveFind(argList[0].ToString(), argList[1].ToString()))
					{
						//form the OK message
						MethodResultInformation mri=new MethodResultInformation(mci.InvocationID, mci.Arguments, false, null);
						//encapsulate it
						msg=new Message(msg.DestinationAddress, msg.SourceAddress);
						// The reply is addressed back to the sender and carries the call's
						// invocation ID, its arguments and the original content provider ID.
						mcl=new MessageContentLayer(mri, mcl.ContentProviderID);						
						msg.MessageContent.Push(mcl);
						tl.SendMessage(0, msg); // return OK message
					}
				}
			}
			
		}
	} // end StabRInterceptor class
}
