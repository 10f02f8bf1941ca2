/*
 * Exception carrying the result information of a method call that arrived after its caller stopped
 * waiting, so handlers can still inspect that result; one constructor uses the default message and
 * the other takes a custom one.
 */
using System;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Indicates that an object stub has received the results of an outdated method call.
	/// </summary>
	[Serializable]
	public class OutdatedResultsReceivedException : Exception
	{
		#region Fields
		/// <summary>
		/// The late result as it was received, kept for inspection through ResultInformation.
		/// </summary>
		private MethodResultInformation mriResultInformation;
		
		#endregion
		
		#region Constructors
		public OutdatedResultsReceivedException(MethodResultInformation mriResultInformation)
			: base("The system received results for a method call which previously timed-out.")
		{
			this.mriResultInformation = mriResultInformation;
		}
		
		public OutdatedResultsReceivedException(MethodResultInformation mriResultInformation, String strMessage)
			: base(strMessage)
		{
			this.mriResultInformation = mriResultInformation;
		}
		
		#endregion
		
		#region Properties
		public MethodResultInformation ResultInformation
		{
			get { return mriResultInformation; }
		}
		
		#endregion
	}
}
