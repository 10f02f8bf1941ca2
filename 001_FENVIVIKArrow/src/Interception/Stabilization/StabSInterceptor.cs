using System;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.Arrow.Interception.Stabilization
{
	/// <summary>
	/// Intercepts messages and updates information in MessageHistory object.
	/// </summary>
	public class StabSInterceptor : FENVIVIK.DRSS.Platform.Messaging.Interception.SendInterceptor
	{
		private string nodeName;
		private Stabilizer stab;    

		/// <summary>
		/// Creates a StabSInterceptor object.
		/// </summary>
		/// <param name="st">The associated Stabilizer object.</param>
		/// <param name="nodeName">The node's name.</param>
		public StabSInterceptor(Stabilizer st, string nodeName) : base(nodeName + "SInt", "An interceptor for the stabilization of RI", null)
		{
			this.nodeName = nodeName;
			stab = st;
		}

		/// <summary>
		/// Intercept the client requests and adds the client name to the request.
		/// </summary>
		/// <param name="msg">The client request message.</param>
		public override void InterceptMessage(ref FENVIVIK.DRSS.Platform.Messaging.Message msg)
		{
			string methodName;
			FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer
				mcl = (FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer)msg.MessageContent.Peek();

			if (mcl.LayerContent.GetType().Equals
				(typeof(MethodCallInformation)))
			{
				MethodCallInformation
					mci = (MethodCallInformation)mcl.LayerContent;                
				methodName = mci.MethodName;
				// Pending stabilizer messages are sent before any outgoing call.
				stab.sendMessage();
				if (methodName.Equals("requestResource"))
				{
					// The sender name in argument 0 is combined by the stabilizer and sent as
					// argument 1, which receivers read as the initiator.
					string mergedName = stab.addName((string)((object[])mci.Arguments)[0]);
					mci.Arguments = new object[]{mci.Arguments[0], mergedName};
					mcl.LayerContent = mci;
				}
			}
		}
	}
}
