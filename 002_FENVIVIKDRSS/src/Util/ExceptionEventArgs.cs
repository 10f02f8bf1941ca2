using System;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Util
{
	/// <summary>
	/// Event arguments for an event carrying the exception - to be used in conjunction 
	/// with ExceptionEventDelegate.
	/// </summary>
	[Serializable]
	public class ExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// Exception that needs to be carried with this event.
		/// </summary>
		private Exception excException;

		/// <summary>
		/// Initializes the exception for this event instance.
		/// </summary>
		/// <param name="excException">
		/// the exception to be associated with the event.
		/// </param>
		public ExceptionEventArgs(Exception excException) { this.excException = excException; }

		/// <summary>
		/// Returns the Exception associated with this event.
		/// </summary>
		public Exception Exception
		{
			// May be null. In that case ToString below throws a NullReferenceException.
			get { return excException; }
		}

		/// <summary>
		/// Override for the ToString method that displays the type as well as value of 
		/// all properties of this event information.
		/// </summary>
		/// <returns>
		/// a representational string of the given instance.
		/// </returns>
		public override String ToString() { return excException.ToString(); }
	}
}
