using FENVIVIK.DVI.GUI.ManagedObjects;
using FENVIVIK.DRSS.Platform;

namespace FENVIVIK.DVI.GUI.ControlInitializers
{
	/// <summary>
	/// Binds the proxy-objects list control to the registry's GetProxies as its data source.
	/// </summary>
	public class ProxyObjectsControlInitializer
	{
		/// <summary>
		/// The page control for which this initializer was designed.
		/// </summary>
		private RefreshableManagedObjectListViewControl ctrProxyObjectsPageControl;

		/// <summary>
		/// The platform skeleton/stub registry from which information will be retrieved.
		/// </summary>
		private PlatformStubSkeletonRegistry pssRemoteRegistry;

		public ProxyObjectsControlInitializer(RefreshableManagedObjectListViewControl	ctrProxyObjectsPageControl,
												PlatformStubSkeletonRegistry			pssRemoteRegistry)
		{
			// Save off the associated controls & portal interfaces.
			this.ctrProxyObjectsPageControl	= ctrProxyObjectsPageControl;
			this.pssRemoteRegistry			= pssRemoteRegistry;
		}

		public void 
		InitializeControl()
		{
			// The registry method is passed as a delegate, so the control fetches fresh proxies on
			// each refresh; "PO" is the control's tag.
			this.ctrProxyObjectsPageControl.InitializeControl(null, "PO", new ManagedObjectProducerDelegate(this.pssRemoteRegistry.GetProxies));
		}
	}
}
