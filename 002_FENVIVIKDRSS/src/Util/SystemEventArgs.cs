using System;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Util
{
	/// <summary>
	/// Event arguments for a generic system event.
	/// </summary>
	public class SystemEventArgs : EventArgs
	{
		/// <summary>
		/// The message provided with the system event.
		/// </summary>
		private string strMessage;

		/// <summary>
		/// Initializes the message for this event instance.
		/// </summary>
		/// <param name="strMessage">
		/// the message associated with the event.
		/// </param>
		public SystemEventArgs(string strMessage) { this.strMessage = strMessage; }

		/// <summary>
		/// Returns the message associated with this event.
		/// </summary>
		public string Message
		{
			// May be null, because the constructor does not check its argument.
			get { return strMessage; }
		}
	}
}
