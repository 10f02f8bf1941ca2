using System;
using System.Threading;
using System.Reflection;

using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Util;
using FENVIVIK.DRSS.Platform.Messaging;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Summary description for ObjectSkeleton.
	/// </summary>
	public class ObjectSkeleton : ManagedObjectBase, MessageReceiver
	{
		#region Fields
		private object				objInvocationTarget;
		private MessageSender		msSender;
		
		#endregion
		
		#region Constructors
		/// <summary>
		/// Server end of a remote call. Each incoming call message becomes a reflective call on the
		/// target, and the result goes back with the source and destination addresses swapped.
		/// </summary>
		public ObjectSkeleton(Guid guiObjectID, object objInvocationTarget, MessageSender msSender,
							  String strName, String strDescription, Object objSpecification)
			: base(guiObjectID, strName, strDescription, objSpecification)
		{
			this.objInvocationTarget  = objInvocationTarget;
			this.msSender			  = msSender;
		}
		
		#endregion
		
		#region MessageReceiver Implementation
		/// <summary>
		/// Failures outside the call itself, such as a malformed message or a failed send, are only
		/// reported through CallProcessingExceptionEvent. The caller gets no reply and waits out
		/// its timeout.
		/// </summary>
		public void ReceiveMessage(Message msg)
		{
			try
			{
				//Deserialize the message content.
				MessageContentLayer mcoLayer		 = (MessageContentLayer)msg.MessageContent.Pop();
				MethodCallInformation mciCallInfo	 = (MethodCallInformation)mcoLayer.LayerContent;
				
				//Obtain a MethodInfo which represents the method to invoke.
				MethodInfo mifInvocationMethod		 = objInvocationTarget.GetType().GetMethod(mciCallInfo.MethodName, mciCallInfo.ParameterTypes);

				//Invoke the method.
				Boolean bolIsException				 = false;
				Object  objResult					 = null;
				
				// A failure of the call itself is not raised here. It goes back to the caller as
				// the result, with IsException set.
				try
				{
					objResult = mifInvocationMethod.Invoke(objInvocationTarget, mciCallInfo.Arguments);
				}
				catch(Exception e)
				{
					//The target's own exception goes back, not the reflection wrapper around it.
					objResult   = e is TargetInvocationException ? e.InnerException : e;
					bolIsException = true;
				}
				
				//Generate a message containing the results.
				MethodResultInformation mriResultInfo = new MethodResultInformation(mciCallInfo.InvocationID,
																					mciCallInfo.Arguments,
																					bolIsException, objResult);
				
				//Set appropriate message header information.
				Message msgResultMessage			  = new Message(msg.DestinationAddress, msg.SourceAddress);
				
				//Generate message content.
				msgResultMessage.MessageContent.Push(new MessageContentLayer(mriResultInfo, Guid.Empty));
				
				//Send the message.
				msSender.SendMessage(Thread.CurrentThread.GetHashCode(), msgResultMessage);
			}
			catch(Exception e)
			{
				// With no subscribers, these failures are dropped.
				if(CallProcessingExceptionEvent != null)
				{
					CallProcessingExceptionEvent(this, new ExceptionEventArgs(e));
				}
			}
		}

		#endregion

		#region Events
		public event ExceptionEventDelegate CallProcessingExceptionEvent;
		
		#endregion
	}
}
