/*
 * Carries the one CallLogEntry just recorded to handlers of CallLog's CallLoggedEvent; the entry
 * is fixed at construction.
 */
using System;

namespace FENVIVIK.CallTracking
{
	public class CallLoggedEventArgs : EventArgs
	{
		#region Fields

		private CallLogEntry		cleLogEntry;

		#endregion


		#region Constructors

		public CallLoggedEventArgs (CallLogEntry cleLogEntry)
		{
			this.cleLogEntry = cleLogEntry;
		}

		#endregion


		#region Properties

		public CallLogEntry LogEntry
		{
			get
			{
				return this.cleLogEntry;
			}
		}

		#endregion
	}
}
