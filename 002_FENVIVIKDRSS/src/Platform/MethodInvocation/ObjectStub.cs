using System;
using System.Collections;
using System.Net;
using System.Threading;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Summary description for ObjectStub.
	/// </summary>
	public class ObjectStub : RealProxy, ManagedObject, MessageReceiver
	{
		#region Fields
		private PlatformHostedObjectAddress phoLocalAddress;
		private PlatformHostedObjectAddress phoTargetAddress;
		private MessageSender				msSender;
		private int							intResponseTimeout;
		private UnregisterObjectStubDelegate dlgUnregisterStub;
		private ManagedObjectInformation	moiObjectInformation;
		private Hashtable					htPendingResults;
		
		#endregion
		
		#region Constructors
		/// <summary>
		/// Client proxy. Each call becomes a message to the target address, and the calling thread
		/// blocks until the matching result arrives or the timeout passes. Every stub gets a new
		/// object ID at the local end point, and replies are addressed there.
		/// </summary>
		public ObjectStub(Type typTargetType, IPEndPoint ipeLocalPlatformIPEndPoint, PlatformHostedObjectAddress phoTargetAddress,
						  MessageSender msSender, int intResponseTimeout, UnregisterObjectStubDelegate dlgUnregisterStub,
						  String strName, String strDescription, Object objSpecification)
			: base(typTargetType)
		{
			Guid guiObjectID		= Guid.NewGuid();
			phoLocalAddress			= new PlatformHostedObjectAddress(ipeLocalPlatformIPEndPoint, guiObjectID);
			this.phoTargetAddress   = phoTargetAddress;
			this.msSender			= msSender;
			this.intResponseTimeout = intResponseTimeout;
			this.dlgUnregisterStub  = dlgUnregisterStub;
			moiObjectInformation	= new ManagedObjectInformation(guiObjectID, strName, strDescription, objSpecification);
			htPendingResults		= new Hashtable();
		}

		#endregion
		
		#region ManagedObject Implementation
		public ManagedObjectInformation ObjectInformation
		{
			get { return moiObjectInformation; }
		}

		#endregion
		
		#region Overrides
		public override IMessage Invoke(IMessage imsMsg)
		{
			IMethodCallMessage imcCallMessage = (IMethodCallMessage)imsMsg;
			
			//Generate a unique call ID which will be used to match return values to their respective invocations.
			MethodCallInformation mciCallInfo = new MethodCallInformation(imcCallMessage.MethodName,
																		  (Type[])imcCallMessage.MethodSignature,
																		  imcCallMessage.Args);
			
			//Set appropriate message header information.
			Message msgCallMessage = new Message(phoLocalAddress, phoTargetAddress);
			
			//Generate message content.
			msgCallMessage.MessageContent.Push(new MessageContentLayer(mciCallInfo, Guid.Empty));
			
			//Register to receive the results of the call.
			MethodResultInformation[] mriResults = new MethodResultInformation[1];
			lock(htPendingResults)
			{
				// Registered before sending, so a reply that comes back at once still finds its
				// slot. Add throws on a duplicate invocation ID.
				htPendingResults.Add(mciCallInfo.InvocationID, mriResults);
			}
			
			//Send the constructed message.
			msSender.SendMessage(Thread.CurrentThread.GetHashCode(), msgCallMessage);
			
			//Wait for the results of the call.
			lock(mriResults)
			{
				// The reply may already have arrived before this check. Waiting anyway would miss
				// the pulse and block for the full timeout.
				if(mriResults[0] == null)
				{
					// The timeout is in milliseconds; -1 waits without limit.
					Monitor.Wait(mriResults, intResponseTimeout);
				}
			}

			//If this point in the code is reached and no results have yet been received, then the call has
			//timed-out.
			lock(htPendingResults)
			{
				// Removing and checking under the table lock means a reply either filled the slot
				// first or will be treated as outdated. It can no longer arrive in between.
				htPendingResults.Remove(mciCallInfo.InvocationID);
	
				if(mriResults[0] == null)
				{
					throw new ResponseTimeoutException(mciCallInfo);
				}
			}

			//Process the return results.
			if(mriResults[0].IsException)
			{
				return new ReturnMessage((Exception)mriResults[0].Result, imcCallMessage);
			}
			else
			{
				MethodInfo mifMethod		= base.GetProxiedType().GetMethod(imcCallMessage.MethodName, (Type[])imcCallMessage.MethodSignature);
				ParameterInfo[] piParameters= mifMethod.GetParameters();
				Object[] objArguments		= GenerateOutArgumentsArray(piParameters, mriResults[0].Arguments);
				
				return new ReturnMessage(mriResults[0].Result, objArguments, objArguments.Length,
										 imcCallMessage.LogicalCallContext, imcCallMessage);
			}
		}

		/// <summary>
		/// One slot per parameter: by-reference parameters get the value returned by the target,
		/// the others null. Example: for (int a, ref int b) with returned arguments [1, 5], the
		/// result is [null, 5].
		/// </summary>
		private Object[] GenerateOutArgumentsArray(ParameterInfo[] piParameters, Object[] objArguments)
		{
			ArrayList aloList = new ArrayList();
			
			//The return message takes the arguments by position, with the out and ref values in their places.
			for(int i = 0; i < piParameters.Length; i++)
			{
				aloList.Add(piParameters[i].ParameterType.IsByRef ? objArguments[i] : null);
			}
			
			return aloList.ToArray();
		}
		
		#endregion
		
		#region MessageReceiver Implementation
		/// <summary>
		/// A reply with no pending entry, as after a timeout, is reported through
		/// ResultProcessingExceptionEvent.
		/// </summary>
		public void ReceiveMessage(Message msg)
		{
			try
			{
				//Indicates whether outdated results were received.
				bool bolOutdatedResultsReceived = false;
				
				//Deserialize the message.
				MessageContentLayer mcoContentLayer = (MessageContentLayer)msg.MessageContent.Pop();
				MethodResultInformation mriResult   = (MethodResultInformation)mcoContentLayer.LayerContent;
				
				lock(htPendingResults)
				{
					//Locate the pending invocation corresponding to the results received in this message.
					MethodResultInformation[] mriResults = (MethodResultInformation[])htPendingResults[mriResult.InvocationID];
					
					if(mriResults != null)
					{
						// The table lock is taken before the slot lock here. Invoke never holds
						// both at once, so this order cannot deadlock.
						lock(mriResults)
						{
							//Assign the results.
							mriResults[0] = mriResult;
							
							//Wake up the invoking thread.
							Monitor.PulseAll(mriResults);
						}
					}
					else
					{
						bolOutdatedResultsReceived = true;	
					}
				}
					
				//Process outdated results.
				if(bolOutdatedResultsReceived)
				{
					throw new OutdatedResultsReceivedException(mriResult);
				}
			}
			catch(Exception e)
			{
				if(ResultProcessingExceptionEvent != null)
				{
					ResultProcessingExceptionEvent(this, new ExceptionEventArgs(e));
				}
			}
		}
		
		#endregion
		
		#region Methods
		public override String ToString()
		{
			return moiObjectInformation.ToString();
		}
		
		/// <summary>
		/// Unregisters the stub when it is collected. This runs on the finalizer thread.
		/// </summary>
		~ObjectStub()
		{
			dlgUnregisterStub(moiObjectInformation.ObjectID);
		}

		#endregion

		#region Events
		public event ExceptionEventDelegate ResultProcessingExceptionEvent;
		
		#endregion
	}
}
