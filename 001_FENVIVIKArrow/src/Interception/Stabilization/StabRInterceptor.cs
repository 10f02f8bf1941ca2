using System;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.Arrow.Interception.Stabilization
{		
	/// <summary>
	/// Receive interceptor for the stabilization of the resource availability information.
	/// </summary>
	public class StabRInterceptor : FENVIVIK.DRSS.Platform.Messaging.Interception.ReceiveInterceptor
	{
		private string nodeName;
		private Stabilizer stab;        

		/// <summary>
		/// Creates a StabRInterceptor object.
		/// </summary>
		/// <param name="st">The associated Stabilizer.</param>
		/// <param name="nodeName">The name of the node.</param>
		public StabRInterceptor(Stabilizer st,string nodeName) : base(nodeName + "RInt", "An interceptor for the stabilization of the resource availability information", null)
		{            
			this.nodeName = nodeName;
			stab = st;            
		}        

		/// <summary>
		/// Called when a message is received. If the methodName is receiveRequest, an observer
		/// will be sent by the stabilizer. If the methodName is cancelRequest, the message history (MessageHistory)
		/// will be updated accordingly. If the method name is receiveObserver the target counter will
		/// be set accordingly in the MessageHistory object.
		/// </summary>
		/// <param name="msg">The received message.</param>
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
				object[] methodParams = mci.Arguments;
				if (methodName.Equals("requestResource"))
				{
					// only record messages that are coming from neighbors
					string requesterName = ((Node)(mci.BaseReference)).Name;
					// Observers go only to neighbors or the parent, so requests from elsewhere
					// start no recovery.
					if (stab.TreeNeighbors.Contains(requesterName) || stab.Parent.Equals(requesterName))						
						stab.sendObserver(methodName, requesterName);
					// Argument 1 is the initiator added by StabSInterceptor; a request started
					// elsewhere is recorded and then dropped.
					if (!nodeName.Equals((string)methodParams[1]))
					{
						stab.Messages.setRequesterName((string)methodParams[1],requesterName);
						stab.MessageHistory.setRequesterName(nodeName,(string)methodParams[1]);
						msg = null;
					}
				}
				else if (methodName.Equals("cancelRequest"))
				{
					// only record messages that are coming from neighbors
					string requesterName = ((Node)(mci.BaseReference)).Name;
					if (stab.TreeNeighbors.Contains(requesterName) || stab.Parent.Equals(requesterName))
						stab.Messages.setRequesterName((string)methodParams[1],requesterName);
				}
				else if (methodName.Equals("receiveObserver"))
				{
					string observerSender = ((Stabilizer)(mci.BaseReference)).NodeName;
					// An observer naming this node as its target is only logged when its sender is
					// not a neighbor; any other observer updates counters and is dropped.
					if (nodeName.Equals((string)methodParams[0]))					
					{
						if (!stab.TreeNeighbors.Contains(observerSender) && !observerSender.Equals(stab.Parent))
						{
							// This reads TreeNeighbors[0] and [1], so it fails when there are
							// fewer than two neighbors.
							Console.WriteLine(observerSender+ " is not "+stab.TreeNeighbors[0] + " or " + stab.TreeNeighbors[1]);
							Logger.log("node attempts to send observer to non-neighbor " + observerSender + " neighbors: " + stab.TreeNeighbors[0] + "," + stab.TreeNeighbors[1], 2);
						}
					}                        
					else
					{
						stab.setCounters(observerSender);
						msg = null;
					}
				}
				else if (methodName.Equals("receiveFind")) // just a parent is sending a find
				{                   
					stab.MessageHistory.incrParentRcv();
					stab.Messages.setRequesterName((string)methodParams[1],stab.Parent);
				}                
			}
			// This runs for every received message, whether or not it was dropped above.
			stab.sendMessage();
		}
	}
}
