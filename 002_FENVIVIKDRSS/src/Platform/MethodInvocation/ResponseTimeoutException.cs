/*
 * Exception raised when no reply arrives from a target object within the allowed time, holding the
 * call information of the request that went unanswered; callers may supply their own message.
 */
using System;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Summary description for ResponseTimeoutException.
	/// </summary>
	[Serializable]
	public class ResponseTimeoutException : Exception
	{
		#region Fields
		/// <summary>
		/// The unanswered call, so handlers can see which method and which invocation ID were
		/// affected.
		/// </summary>
		private MethodCallInformation mciCallInformation;
		
		#endregion
		
		#region Constructors
		public ResponseTimeoutException(MethodCallInformation mciCallInformation)
			: base("The system timed-out waiting for a response from the target object.")
		{
			this.mciCallInformation = mciCallInformation;
		}
		
		public ResponseTimeoutException(MethodCallInformation mciCallInformation, String strMessage)
			: base(strMessage)
		{
			this.mciCallInformation = mciCallInformation;
		}
		
		#endregion
		
		#region Properties
		public MethodCallInformation CallInformation
		{
			get { return mciCallInformation; }
		}
		
		#endregion
	}
}
