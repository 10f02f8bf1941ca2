using System;

namespace FENVIVIK.DVI.GUI.Dialogs
{
	/// <summary>
	/// Interceptor list for one send chain. Its messages carry the "SI" prefix, and removal goes
	/// through the registry's send-interceptor unregister call.
	/// </summary>
	public class SendInterceptorsDialog : InterceptorsDialog
	{
		///////////////////////////////////////////////////////////////////////////////////

		public SendInterceptorsDialog(FENVIVIK.DRSS.Platform.PlatformInterceptorChainRegistry picRemoteRegistry) : base
			(
				"Send Interceptors",
				"SI",
				picRemoteRegistry
			)
		{

		}

		///////////////////////////////////////////////////////////////////////////////////

		protected override void RemoveInterceptor(FENVIVIK.DRSS.Platform.PlatformInterceptorChainRegistry picRemoteRegistry, System.Guid guiChainID, int intIndex)
		{
			picRemoteRegistry.UnregisterSendInterceptor(guiChainID, intIndex);
		}

		///////////////////////////////////////////////////////////////////////////////////
	}
}
