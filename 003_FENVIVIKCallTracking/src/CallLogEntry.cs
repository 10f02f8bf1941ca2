using System;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.CallTracking
{
	/// <summary>
	/// CallLogEntry provides a representation of a single intercepted method call.  Specifically it encapsulates the method call
	/// and the platform hosted object addresses of the caller and callee.
	/// </summary>
	[Serializable]
	public class CallLogEntry
	{
		#region Fields

		/// <summary>
		/// Caller and target are taken from the intercepted message's source and destination
		/// addresses.
		/// </summary>
		private PlatformHostedObjectAddress		phoCallerAddress;
		private PlatformHostedObjectAddress		phoTargetAddress;
		private MethodCallInformation			mciCallInformation;
		/// <summary>
		/// Set from the interceptor's local clock at interception time, so entries from different
		/// hosts may not compare exactly.
		/// </summary>
		private DateTime						dtTimestamp;

		#endregion

		#region Constructors

		/// <summary>
		/// Values are stored as given; nothing is checked for null.
		/// </summary>
		public CallLogEntry (PlatformHostedObjectAddress phoCallerAddress, PlatformHostedObjectAddress phoTargetAddress, MethodCallInformation mciCallInformation, DateTime dtTimestamp)
		{
			this.phoCallerAddress = phoCallerAddress;
			this.phoTargetAddress = phoTargetAddress;
			this.mciCallInformation = mciCallInformation;
			this.dtTimestamp = dtTimestamp;
		}

		#endregion

		#region Properties

		public PlatformHostedObjectAddress CallerAddress
		{
			get
			{
				return this.phoCallerAddress;
			}
		}

		public PlatformHostedObjectAddress TargetAddress
		{
			get
			{
				return this.phoTargetAddress;
			}
		}

		public MethodCallInformation CallInformation
		{
			get
			{
				return this.mciCallInformation;
			}
		}

		public DateTime Timestamp
		{
			get
			{
				return this.dtTimestamp;
			}
		}

		#endregion
	}
}
