using FENVIVIK.Arrow.Demo;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.Arrow.Protocol.Proxies;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.Arrow.Interception.FaultInjection
{  

	/// <summary>
	/// Receive interceptor that drops resource requests while the node is faulty.
	/// </summary>
	public class FaultInjector : FENVIVIK.DRSS.Platform.Messaging.Interception.ReceiveInterceptor
	{
		private NodeForm frm;
		/// <summary>
		/// If faulty==true then requests will be dropped.
		/// </summary>
		private bool faulty;

		/// <summary>
		/// Constructor for the FaultInjector class, takes as argument the form
		/// of the node to which the fault injector is attached.
		/// </summary>        
		public FaultInjector(NodeForm frm) : base("FaultInjector", "Receive Interceptor for injecting faults", null)
		{
			this.frm = frm;
			// The form button and the drop below both toggle the same flag.
			frm.addFaultIntercBtn(new eventDelegate(changeState));
			faulty = false;
		}

		/// <summary>
		/// Drops a resource request if the node is faulty.
		/// </summary>
		/// <param name="msg">The received Message.</param>
		public override void InterceptMessage(ref FENVIVIK.DRSS.Platform.Messaging.Message msg)
		{
			string methodName;
			FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer
				mcl = (FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer)msg.MessageContent.Peek();

			if (mcl.LayerContent.GetType().Equals
				(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation
					mci = (FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;
				methodName = mci.MethodName;
				// Only requestResource calls are dropped; every other method passes whatever the
				// state.
				if (methodName.Equals("requestResource"))
					if (faulty)
					{
						// Nulling the message drops it, and the state flips back, so each
						// activation drops just one request.
						msg = null;
						changeState(this, null);
					}
			}
		}

		/// <summary>
		/// Changes the faulty state of the node and changes the node's icon
		/// to show its current state (NodeForm.changeFaultBtnImage).
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">null</param>
		public void changeState(object sender, System.EventArgs e)
		{
			faulty = !faulty;
			frm.changeFaultBtnImage(faulty);
		}
	}
}
