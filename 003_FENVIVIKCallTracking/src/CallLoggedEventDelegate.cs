/*
 * Handler signature for CallLoggedEvent: the raising CallLog plus the logged entry.
 */
namespace FENVIVIK.CallTracking
{
	#region Delegates
	
	public delegate void CallLoggedEventDelegate (object objSource, CallLoggedEventArgs cleArgs);

	#endregion

}
