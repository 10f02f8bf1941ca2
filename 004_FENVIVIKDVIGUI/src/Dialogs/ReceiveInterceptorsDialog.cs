/*
 * Receive-side interceptors dialog: the base class runs the listing and removal flow, and this
 * class supplies the title, the "RI" message prefix and the receive-chain removal call.
 */
using System;

namespace FENVIVIK.DVI.GUI.Dialogs
{
	public class ReceiveInterceptorsDialog : InterceptorsDialog
	{
		///////////////////////////////////////////////////////////////////////////////////

		public ReceiveInterceptorsDialog(FENVIVIK.DRSS.Platform.PlatformInterceptorChainRegistry picRemoteRegistry) : base
			(
				"Receive Interceptors",
				"RI",
				picRemoteRegistry
			)
		{

		}

		///////////////////////////////////////////////////////////////////////////////////

		protected override void RemoveInterceptor(FENVIVIK.DRSS.Platform.PlatformInterceptorChainRegistry picRemoteRegistry, System.Guid guiChainID, int intIndex)
		{
			// intIndex is the selected row's index in the list, used as the interceptor's position
			// in the receive chain.
			picRemoteRegistry.UnregisterReceiveInterceptor(guiChainID, intIndex);
		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
