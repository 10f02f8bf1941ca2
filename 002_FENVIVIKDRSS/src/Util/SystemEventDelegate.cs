using System;
using FENVIVIK.DRSS.Util;

namespace FENVIVIK.DRSS.Util
{
	/// <summary>
	/// Representation of the event raised from a source, containing details about a particular system event.
	/// </summary>
	/// <param name="objSource">
	/// reference to the component that raised the given event.
	/// </param>
	/// <param name="seaArgs">
	/// details of the event that has occurred.
	/// </param>
	public delegate void SystemEventDelegate(Object objSource, SystemEventArgs seaArgs);
}
