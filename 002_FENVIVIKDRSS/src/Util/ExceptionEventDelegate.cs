using System;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Util
{
	/// <summary>
	/// Representation of the event raised after an exception has occurred in a specific component, providing
	/// the exception object for a detailed analysis of the exception.
	/// </summary>
	/// <param name="objSource">
	/// reference to the component that raised the given event.
	/// </param>
	/// <param name="eeaArgs">
	/// details of the event that has occurred.
	/// </param>
	public delegate void ExceptionEventDelegate(Object objSource, ExceptionEventArgs eeaArgs);
}
