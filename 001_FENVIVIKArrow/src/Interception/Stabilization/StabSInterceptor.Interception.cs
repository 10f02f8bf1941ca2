/*
 * Records every outgoing requestResource call for the Stabilizer: the destination endpoint is
 * mapped back to a node name, and that name's requester and sent-find count are updated in the
 * shared MessageHistory, which Stabilizer.schedule compares with the child's received count. The
 * message itself is left unchanged.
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
	public partial class StabSInterceptor : SendInterceptor
	{
		private string localName;
		private MessageHistory msgHist;

		public StabSInterceptor(MessageHistory mh, string name) : base("StabSendInterceptor","Send interceptor for stabilizing algorithm",null)
		{
			localName=name;
			msgHist=mh;
		}

		public override void InterceptMessage(int threadID, ref Message msg)
		{
			MessageContentLayer mcl=(MessageContentLayer)msg.MessageContent.Peek();
			if((mcl.LayerContent).GetType().Equals(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation mci=(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;
				if(mci.MethodName.Equals("requestResource")) //filter the message
				{
					//find out the host name
					System.Net.IPEndPoint endPt=msg.DestinationAddress.PlatformIPEndPoint;
					// Reverse lookup by IP and port; if several names share an endpoint, the
					// lowest-sorting one is chosen.
					string parent=Configuration.getInstance().getNodeName(endPt.Address, endPt.Port);
					Object[] argList=mci.Arguments; //requesterName

					msgHist.setRequesterName(parent, argList[1].ToString());
					msgHist.incrChildSnd(parent);
				}
			}
		}
	} // end StabSInterceptor class
}
